/*
 * Holds the menu template's font name, background music path and music type in fields read and
 * written by paired Get and Set methods, which store any value unchanged.
 */
using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The font and background music of the menu template.
    /// </summary>
    public class TemplateDetailSetting
    {
        private string m_currentFont;
        private string m_musicPath;
        private TEMPLATE_BACKGROUND_MUSIC m_musicType;

        public TemplateDetailSetting()
        {
            m_currentFont = String.Empty;
            m_musicPath = String.Empty;
            // Until a setter runs, both strings are empty rather than null and the music type is
            // the default.
            m_musicType = TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_DEFAULT;
        }

        public string GetCurrentFont() { return m_currentFont; }
        public void SetCurrentFont(string currentFont) { m_currentFont = currentFont; }
        public string GetMusicPath() { return m_musicPath; }
        public void SetMusicPath(string musicPath) { m_musicPath = musicPath; }
        public TEMPLATE_BACKGROUND_MUSIC GetMusicType() { return m_musicType; }
        public void SetMusicType(TEMPLATE_BACKGROUND_MUSIC musicType) { m_musicType = musicType; }
    }
}
