<?xml version="1.0" encoding="UTF-8"?>
<!-- Plain CDA to HTML: the document title, the patient, then each body section's title and narrative text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:n1="urn:hl7-org:v3" exclude-result-prefixes="n1">
  <xsl:output method="html" indent="yes" encoding="UTF-8"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta charset="UTF-8"/>
        <title><xsl:value-of select="n1:ClinicalDocument/n1:title"/></title>
        <style>
          body { font-family: sans-serif; margin: 1em 2em; }
          h1 { color: #35699e; }
          h2 { color: #35699e; border-bottom: 1px solid #ccc; }
          table { border-collapse: collapse; }
          th, td { border: 1px solid #aaa; padding: 2px 6px; text-align: left; }
          th { background: #eeeff1; }
        </style>
      </head>
      <body>
        <xsl:apply-templates select="n1:ClinicalDocument"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="n1:ClinicalDocument">
    <h1><xsl:value-of select="n1:title"/></h1>
    <xsl:for-each select="n1:recordTarget/n1:patientRole">
      <table class="patient">
        <tr>
          <th>Patient</th>
          <td><xsl:apply-templates select="n1:patient/n1:name[1]"/></td>
          <th>Born</th>
          <td><xsl:call-template name="date"><xsl:with-param name="ts" select="n1:patient/n1:birthTime/@value"/></xsl:call-template></td>
          <th>Sex</th>
          <td><xsl:value-of select="n1:patient/n1:administrativeGenderCode/@code"/></td>
          <th>ID</th>
          <td><xsl:value-of select="n1:id[1]/@extension"/></td>
        </tr>
      </table>
    </xsl:for-each>
    <xsl:for-each select="n1:component/n1:structuredBody/n1:component/n1:section">
      <div class="section">
        <h2><xsl:value-of select="n1:title"/></h2>
        <xsl:apply-templates select="n1:text"/>
      </div>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="n1:name">
    <xsl:value-of select="n1:given"/><xsl:text> </xsl:text><xsl:value-of select="n1:family"/>
  </xsl:template>

  <xsl:template name="date">
    <xsl:param name="ts"/>
    <xsl:if test="string-length($ts) &gt;= 8">
      <xsl:value-of select="concat(substring($ts, 1, 4), '-', substring($ts, 5, 2), '-', substring($ts, 7, 2))"/>
    </xsl:if>
  </xsl:template>

  <!-- Narrative block: CDA elements to their HTML counterparts. -->
  <xsl:template match="n1:text"><div class="narrative"><xsl:apply-templates/></div></xsl:template>
  <xsl:template match="n1:paragraph"><p><xsl:apply-templates/></p></xsl:template>
  <xsl:template match="n1:content"><span><xsl:apply-templates/></span></xsl:template>
  <xsl:template match="n1:br"><br/></xsl:template>
  <xsl:template match="n1:list[@listType='ordered']"><ol><xsl:apply-templates/></ol></xsl:template>
  <xsl:template match="n1:list"><ul><xsl:apply-templates/></ul></xsl:template>
  <xsl:template match="n1:item"><li><xsl:apply-templates/></li></xsl:template>
  <xsl:template match="n1:caption"><b><xsl:apply-templates/></b></xsl:template>
  <xsl:template match="n1:table"><table><xsl:apply-templates/></table></xsl:template>
  <xsl:template match="n1:thead"><thead><xsl:apply-templates/></thead></xsl:template>
  <xsl:template match="n1:tbody"><tbody><xsl:apply-templates/></tbody></xsl:template>
  <xsl:template match="n1:tr"><tr><xsl:apply-templates/></tr></xsl:template>
  <xsl:template match="n1:th"><th><xsl:apply-templates/></th></xsl:template>
  <xsl:template match="n1:td"><td><xsl:apply-templates/></td></xsl:template>
</xsl:stylesheet>
