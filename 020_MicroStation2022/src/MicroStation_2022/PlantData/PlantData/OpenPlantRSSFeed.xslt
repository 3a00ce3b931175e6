<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an RSS 2.0 feed into the HTML page the OpenPlantRSSFeed browser shows. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/rss/channel">
    <html>
      <body>
        <h1><xsl:value-of select="title" /></h1>
        <xsl:for-each select="item">
          <div class="item">
            <a href="{link}"><xsl:value-of select="title" /></a>
            <p><xsl:value-of select="description" /></p>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
