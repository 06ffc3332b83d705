namespace Bravenia.Utility
{
   /// <summary>
   /// Values are fixed and out of declaration order; General is 0 and DiscEditor is 24, the
   /// highest.
   /// </summary>
   public enum BraveniaModule
   {
      UI_MaterialTray = 22,
      UI_VideoEditor = 21,
      UI_ContentEditor = 20,
      UI_DiscPreviewEditor = 19,
      UI_TemplateSelectDVD = 18,
      UI_TemplateSelectBDJ = 17,
      UI_ChapterThumbnailEditor = 16,
      UI_OnlineAlbumList = 15,
      App = 14,
      DVD_Video = 13,
      DvdTheme = 12,
      HdTheme = 11,
      DvdAttributes = 10,
      UI_ListPlay = 9,
      UI_ContentPlay = 8,
      UI_MainWindow = 7,
      UI = 6,
      HDMV = 5,
      BD_J = 4,
      SlideShow = 3,
      CommonDialog = 2,
      General = 0,
      Message = 1,
      Common = 23,
      DiscEditor = 24
   }
}
