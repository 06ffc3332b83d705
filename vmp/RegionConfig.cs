using System;
using System.Globalization;
using System.Xml;

namespace vmp
{
	/// <summary>
	/// The regional configuration in vmpRegionConf.xml: the video format, the first day of the week
	/// and the date format. A value the file lacks, or a file that cannot be read, gives the
	/// current culture's first day and date format and an UNKNOWN video format.
	/// </summary>
	public class RegionConfig
	{
		public enum VideoFormat
		{
			UNKNOWN,
			NTSC,
			PAL
		}

		private XmlElement m_config;

		public RegionConfig(string path)
		{
			XmlDocument document = new XmlDocument();
			try {
				document.Load(path);
				m_config = document.DocumentElement;
			}
			catch (Exception) {
				m_config = null;
			}
		}

		private string GetValue(string name)
		{
			XmlNode node = (m_config == null) ? null : m_config.SelectSingleNode(name);
			return (node == null) ? null : node.InnerText.Trim();
		}

		public VideoFormat GetVideoFormat()
		{
			string value = GetValue("videoFormat");
			return (value == "NTSC") ? VideoFormat.NTSC : (value == "PAL") ? VideoFormat.PAL : VideoFormat.UNKNOWN;
		}

		public DayOfWeek GetFirstDayOfWeek()
		{
			string value = GetValue("firstDayOfWeek");
			DayOfWeek firstDay;
			if (value != null && Enum.TryParse(value, out firstDay)) {
				return firstDay;
			}
			return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
		}

		public string GetDateFormat()
		{
			return GetValue("dateFormat") ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
		}
	}
}
