<?xml version="1.0" encoding="utf-8"?>
<!-- CDA to HTML for CdaTransform: the document title, the patient, then each section's title and narrative text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:cda="urn:hl7-org:v3" exclude-result-prefixes="cda">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="cda:ClinicalDocument/cda:title"/></title></head>
      <body>
        <h1><xsl:value-of select="cda:ClinicalDocument/cda:title"/></h1>
        <xsl:apply-templates select="cda:ClinicalDocument/cda:recordTarget/cda:patientRole/cda:patient"/>
        <xsl:apply-templates select="cda:ClinicalDocument/cda:component/cda:structuredBody/cda:component/cda:section"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="cda:patient">
    <p class="patient"><b>Patient: </b><xsl:apply-templates select="cda:name[1]"/></p>
  </xsl:template>

  <xsl:template match="cda:name">
    <xsl:for-each select="cda:prefix | cda:given | cda:family | cda:suffix">
      <xsl:if test="position() &gt; 1"><xsl:text> </xsl:text></xsl:if>
      <xsl:value-of select="."/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="cda:section">
    <div class="section">
      <xsl:element name="{concat('h', count(ancestor::cda:section) + 2)}"><xsl:value-of select="cda:title"/></xsl:element>
      <xsl:apply-templates select="cda:text"/>
      <xsl:apply-templates select="cda:component/cda:section"/>
    </div>
  </xsl:template>

  <!-- Narrative block -->
  <xsl:template match="cda:text"><div class="text"><xsl:apply-templates/></div></xsl:template>
  <xsl:template match="cda:paragraph"><p><xsl:apply-templates/></p></xsl:template>
  <xsl:template match="cda:content"><span><xsl:apply-templates/></span></xsl:template>
  <xsl:template match="cda:content[contains(@styleCode, 'Bold')]"><b><xsl:apply-templates/></b></xsl:template>
  <xsl:template match="cda:content[contains(@styleCode, 'Italics')]"><i><xsl:apply-templates/></i></xsl:template>
  <xsl:template match="cda:br"><br/></xsl:template>
  <xsl:template match="cda:list[@listType='ordered']"><ol><xsl:apply-templates/></ol></xsl:template>
  <xsl:template match="cda:list"><ul><xsl:apply-templates/></ul></xsl:template>
  <xsl:template match="cda:item"><li><xsl:apply-templates/></li></xsl:template>
  <xsl:template match="cda:caption"><b><xsl:apply-templates/></b></xsl:template>
  <xsl:template match="cda:table"><table border="1"><xsl:apply-templates/></table></xsl:template>
  <xsl:template match="cda:thead | cda:tbody | cda:tfoot | cda:tr | cda:th | cda:td | cda:sub | cda:sup">
    <xsl:element name="{local-name()}"><xsl:apply-templates/></xsl:element>
  </xsl:template>
  <xsl:template match="cda:linkHtml"><a href="{@href}"><xsl:apply-templates/></a></xsl:template>
  <xsl:template match="cda:renderMultiMedia | cda:footnoteRef"/>
</xsl:stylesheet>
