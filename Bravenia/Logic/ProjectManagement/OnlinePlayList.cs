using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// OnlinePlayListの基本情報を管理する
	/// </summary>
	public class OnlinePlayList
	{
		private FileType		m_playListType;			// プレイリストの種類
		private string		m_name;				// プレイリスト名
		private int			m_serviceId;			// サービスID
		private string		m_albumId;			// アルバムID
		private int			m_serviceType;	// サービスタイプ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OnlinePlayList()
		{
			// New playlists default to online video with an empty name and album and a service ID
			// of 0.
			m_playListType			= FileType.FILE_ONLINEVIDEO;
			m_name					= string.Empty;
			m_serviceId				= 0;
			m_albumId				= string.Empty;
		}

		/// <summary>
		/// プレイリストタイプ
		/// </summary>
		public FileType PlayListType
		{
			// Write-only; the type can be set but is not read back through this class.
			set { m_playListType = value; }
		}

		/// <summary>
		/// プレイリスト名
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// サービスID
		/// </summary>
		public int ServiceId
		{
			get { return m_serviceId; }
			set { m_serviceId = value; }
		}

		/// <summary>
		/// アルバムID
		/// </summary>
		public string AlbumId
		{
			get { return m_albumId; }
			set { m_albumId = value; }
		}

		/// <summary>
		/// サービスタイプ
		/// </summary>
		public int ServiceType
		{
			get { return m_serviceType; }
			set { m_serviceType = value; }
		}
	}
}
