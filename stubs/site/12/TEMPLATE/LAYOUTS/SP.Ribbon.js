// Stand-in for SharePoint's ribbon script: the stand-in ribbon is plain markup and needs none.
