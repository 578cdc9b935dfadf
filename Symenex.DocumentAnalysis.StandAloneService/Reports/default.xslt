<?xml version="1.0" encoding="utf-8"?>
<!-- The default report (ReportsPath, DefaultReportPrefix): turns the ReportData the generator
     serializes into a Flat OPC Word document, one paragraph per row under its report group. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:r="http://www.docreview.example/2015/shared"
    xmlns:pkg="http://schemas.microsoft.com/office/2006/xmlPackage"
    xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main"
    exclude-result-prefixes="r">
  <xsl:output method="xml" encoding="utf-8" />
  <xsl:template match="/r:ReportData">
    <pkg:package>
      <pkg:part pkg:name="/_rels/.rels" pkg:contentType="application/vnd.openxmlformats-package.relationships+xml">
        <pkg:xmlData>
          <Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships">
            <Relationship Id="rId1" Type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument" Target="word/document.xml" />
          </Relationships>
        </pkg:xmlData>
      </pkg:part>
      <pkg:part pkg:name="/word/document.xml" pkg:contentType="application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml">
        <pkg:xmlData>
          <w:document>
            <w:body>
              <xsl:call-template name="p"><xsl:with-param name="text" select="'Document analysis report'" /><xsl:with-param name="bold" select="true()" /></xsl:call-template>
              <xsl:for-each select="r:Header/r:ReportDocuments/r:ReportDocument">
                <xsl:call-template name="p"><xsl:with-param name="text" select="concat('Document: ', r:DocumentName)" /></xsl:call-template>
              </xsl:for-each>
              <xsl:call-template name="p"><xsl:with-param name="text" select="concat('User: ', r:Header/r:UserName, '  Printed: ', r:Header/r:PrintedDateTime, '  Version: ', r:Header/r:ServerVersion)" /></xsl:call-template>
              <xsl:for-each select="r:ReportRows/r:ReportDataRow">
                <xsl:if test="not(preceding-sibling::r:ReportDataRow[1]/r:ReportGroup = r:ReportGroup)">
                  <xsl:call-template name="p"><xsl:with-param name="text" select="r:ReportGroup" /><xsl:with-param name="bold" select="true()" /></xsl:call-template>
                </xsl:if>
                <xsl:call-template name="p"><xsl:with-param name="text" select="concat(r:Category, ': ', r:Text, ' (', sum(r:Counts/r:CountByDocument/r:Count), ')')" /></xsl:call-template>
                <xsl:for-each select="r:Descriptions/r:ReportDataRowDescription | r:ReferencingPath[. != '']">
                  <xsl:call-template name="p"><xsl:with-param name="text" select="concat('    ', normalize-space(.))" /></xsl:call-template>
                </xsl:for-each>
              </xsl:for-each>
            </w:body>
          </w:document>
        </pkg:xmlData>
      </pkg:part>
    </pkg:package>
  </xsl:template>
  <xsl:template name="p">
    <xsl:param name="text" />
    <xsl:param name="bold" select="false()" />
    <w:p><w:r><xsl:if test="$bold"><w:rPr><w:b /></w:rPr></xsl:if><w:t xml:space="preserve"><xsl:value-of select="$text" /></w:t></w:r></w:p>
  </xsl:template>
</xsl:stylesheet>
