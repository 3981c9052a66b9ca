<?xml version="1.0" encoding="utf-8"?>
<!--
  Demographic differences (XSLT 1.0). Input: <Subscribers><ReqInfo/><Subscriber/>*</Subscribers>,
  ReqInfo being the subscriber the 270 asked about and each Subscriber one the 271 returned (both
  the 2100C loop: NM1, N3, N4, DMG; Subscriber also PayerName). One table per subscriber shows the
  requested and returned values side by side; a row whose values differ is marked "Different".
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:variable name="req" select="/Subscribers/ReqInfo"/>

  <xsl:template match="/Subscribers">
    <html>
      <head>
        <title>Demographic Differences</title>
        <style>
          body { font-family: Arial, sans-serif; font-size: 10pt; }
          table { border-collapse: collapse; margin-bottom: 12px; }
          th, td { border: 1px solid #999; padding: 2px 6px; text-align: left; }
          tr.diff td { background: #fdd; font-weight: bold; }
        </style>
      </head>
      <body>
        <h2>Demographic Differences</h2>
        <xsl:if test="not(Subscriber)">
          <p>No subscriber with changed demographics was returned.</p>
        </xsl:if>
        <xsl:for-each select="Subscriber">
          <h3>Subscriber <xsl:value-of select="position()"/> (Payer: <xsl:value-of select="PayerName"/>)</h3>
          <table>
            <tr><th>Field</th><th>Requested</th><th>Returned</th><th></th></tr>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Last Name'"/>
              <xsl:with-param name="requested" select="string($req/NM1/NM103)"/>
              <xsl:with-param name="returned" select="string(NM1/NM103)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'First Name'"/>
              <xsl:with-param name="requested" select="string($req/NM1/NM104)"/>
              <xsl:with-param name="returned" select="string(NM1/NM104)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Member ID'"/>
              <xsl:with-param name="requested" select="string($req/NM1/NM109)"/>
              <xsl:with-param name="returned" select="string(NM1/NM109)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Date of Birth'"/>
              <xsl:with-param name="requested" select="string($req/DMG/DMG02)"/>
              <xsl:with-param name="returned" select="string(DMG/DMG02)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Gender'"/>
              <xsl:with-param name="requested" select="string($req/DMG/DMG03)"/>
              <xsl:with-param name="returned" select="string(DMG/DMG03)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Address'"/>
              <xsl:with-param name="requested" select="normalize-space(concat($req/N3/N301, ' ', $req/N3/N302))"/>
              <xsl:with-param name="returned" select="normalize-space(concat(N3/N301, ' ', N3/N302))"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'City'"/>
              <xsl:with-param name="requested" select="string($req/N4/N401)"/>
              <xsl:with-param name="returned" select="string(N4/N401)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'State'"/>
              <xsl:with-param name="requested" select="string($req/N4/N402)"/>
              <xsl:with-param name="returned" select="string(N4/N402)"/>
            </xsl:call-template>
            <xsl:call-template name="row">
              <xsl:with-param name="label" select="'Zip'"/>
              <xsl:with-param name="requested" select="string($req/N4/N403)"/>
              <xsl:with-param name="returned" select="string(N4/N403)"/>
            </xsl:call-template>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <xsl:template name="row">
    <xsl:param name="label"/>
    <xsl:param name="requested"/>
    <xsl:param name="returned"/>
    <tr>
      <xsl:if test="$requested != $returned">
        <xsl:attribute name="class">diff</xsl:attribute>
      </xsl:if>
      <td><xsl:value-of select="$label"/></td>
      <td><xsl:value-of select="$requested"/></td>
      <td><xsl:value-of select="$returned"/></td>
      <td><xsl:if test="$requested != $returned">Different</xsl:if></td>
    </tr>
  </xsl:template>
</xsl:stylesheet>
