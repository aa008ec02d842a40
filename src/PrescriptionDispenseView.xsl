<?xml version="1.0" encoding="utf-8"?>
<!-- The prescription and dispense view (CDA) as HTML for GetPcehrView: the CDA.xsl layout, each top-level section a
     collapsible group. Parameters: groupBy (prescription, genericName, pbsItemCode, brandName), shown as the grouping;
     collapsedGroups, when given, starts the groups closed. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:cda="urn:hl7-org:v3" exclude-result-prefixes="cda">
  <xsl:import href="CDA.xsl"/>
  <xsl:output method="html" indent="yes" encoding="utf-8"/>
  <xsl:param name="groupBy" select="'prescription'"/>
  <xsl:param name="collapsedGroups" select="false()"/>

  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="cda:ClinicalDocument/cda:title"/></title></head>
      <body>
        <h1><xsl:value-of select="cda:ClinicalDocument/cda:title"/></h1>
        <xsl:apply-templates select="cda:ClinicalDocument/cda:recordTarget/cda:patientRole/cda:patient"/>
        <p class="grouping">Grouped by: <xsl:value-of select="$groupBy"/></p>
        <xsl:for-each select="cda:ClinicalDocument/cda:component/cda:structuredBody/cda:component/cda:section">
          <details>
            <xsl:if test="not($collapsedGroups)"><xsl:attribute name="open">open</xsl:attribute></xsl:if>
            <summary><xsl:value-of select="cda:title"/></summary>
            <xsl:apply-templates select="cda:text"/>
            <xsl:apply-templates select="cda:component/cda:section"/>
          </details>
        </xsl:for-each>
        <xsl:if test="not(cda:ClinicalDocument/cda:component/cda:structuredBody/cda:component/cda:section)">
          <p>No prescription or dispense records in this period.</p>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
