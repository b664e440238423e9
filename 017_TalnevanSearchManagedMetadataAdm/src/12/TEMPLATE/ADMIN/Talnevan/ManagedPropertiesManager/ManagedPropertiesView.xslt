<?xml version="1.0" encoding="utf-8"?>
<!-- Renders the errors document as a table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/ManagedPropertiesErrors">
    <table class="ms-listviewtable">
      <tr><th>Managed property</th><th>Crawled property</th><th>Other</th><th>Error</th></tr>
      <xsl:for-each select="Error">
        <tr>
          <td><xsl:value-of select="@ManagedProperty" /></td>
          <td><xsl:value-of select="@CrawledProperty" /></td>
          <td><xsl:value-of select="@Error" /></td>
          <td><xsl:value-of select="." /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
