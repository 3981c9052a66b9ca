<?xml version="1.0" encoding="utf-8"?>
<!--
  Full medication history (XSLT 1.0). Input: the med-history response Message as the COM class
  re-serializes it (the patient's Age filled in). Shows the patient (name, gender, birth date,
  age), then one row per dispensed medication.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <xsl:variable name="rx" select="/Message/Body/RxHistoryResponse"/>
    <xsl:variable name="pt" select="$rx/Patient/HumanPatient"/>
    <html>
      <head>
        <title>Medication History</title>
        <style>
          body { font-family: Arial, sans-serif; font-size: 10pt; }
          table { border-collapse: collapse; margin-bottom: 12px; }
          th, td { border: 1px solid #999; padding: 2px 6px; text-align: left; }
        </style>
      </head>
      <body>
        <h2>Medication History</h2>
        <table>
          <tr><th>Patient</th><td><xsl:value-of select="$pt/Name/LastName"/>, <xsl:value-of select="$pt/Name/FirstName"/></td></tr>
          <tr><th>Gender</th><td><xsl:value-of select="$pt/Gender"/></td></tr>
          <tr><th>Date of Birth</th><td><xsl:value-of select="$pt/DateOfBirth/Date"/></td></tr>
          <tr><th>Age</th><td><xsl:value-of select="$pt/Age"/></td></tr>
        </table>
        <h3>Dispensed Medications (<xsl:value-of select="count($rx/MedicationDispensed)"/>)</h3>
        <table>
          <tr><th>Drug</th><th>Quantity</th><th>Days Supply</th><th>Last Fill Date</th><th>Pharmacy</th></tr>
          <xsl:for-each select="$rx/MedicationDispensed">
            <tr>
              <td><xsl:value-of select="DrugDescription"/></td>
              <td><xsl:value-of select="Quantity/Value"/></td>
              <td><xsl:value-of select="DaysSupply"/></td>
              <td><xsl:value-of select="LastFillDate/Date"/></td>
              <td><xsl:value-of select="Pharmacy/BusinessName"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
