namespace dorronor
{
	/// <summary>
	/// 	静态资源加载类型
	/// </summary>
	public enum LoadFileType
	{
		/// <summary>
		/// 	图片（PNG/JPEG等）
		/// </summary>
		Images,

		/// <summary>
		/// 	资源包
		/// </summary>
		AssetBundles,

		/// <summary>
		/// 	普通字符串
		/// </summary>
		String,

		/// <summary>
		/// 	音频（MP3/WAV等）
		/// </summary>
		Audio
	}
}
