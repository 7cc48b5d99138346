/*
 * Holds the settings for one ad placement (app id, test flag, refresh interval, alignment and
 * size) and offers static calls that take either a whole config or an optional app id.
 */
namespace PelroLia.MetroAdDuplex
{
	public class AdDuplexConfig
	{
		public string                     AppId;
		public bool                       IsTest               = true;
		public int                        RefreshInterval      = 60;
		/// <summary>
		/// With no initializer this takes the enum's first member, Center, while vertical alignment
		/// starts at Top.
		/// </summary>
		public AdDuplexHorizontalAlignment HorizontalAlignment;
		public AdDuplexVerticalAlignment VerticalAlignment    = AdDuplexVerticalAlignment.Top;
		public AdDuplexSize               Size                 = AdDuplexSize.Size_250x250;
	}
	public static class AdDuplexPlugin
	{
		public static void CreateAd(AdDuplexConfig config)
		{
		}
		public static void RemoveAd(string appId = null)
		{
		}
		public static void ShowAd(string appId = null)
		{
		}
		public static void HideAd(string appId = null)
		{
		}
	}
}
