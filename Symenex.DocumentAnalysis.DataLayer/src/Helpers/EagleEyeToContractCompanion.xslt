<?xml version="1.0" encoding="utf-8"?>
<!-- Upgrades settings exported by the older add-in for SettingsHelper.Upgrade. The code names no
     element of the older format, so the settings are copied through unchanged; Import then checks
     them against UserSettingsSchema.xsd. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="yes" />
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
