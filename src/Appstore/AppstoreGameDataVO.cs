namespace ValnoNor.Appstore
{
	/// <summary>
	/// A game in a store: its package id and its store links.
	/// </summary>
	public class AppstoreGameDataVO
	{
		public int packageId;
		public string storeUrl;
		public string storeUrlCN;

		public AppstoreGameDataVO(int packageId, string storeUrl, string storeUrlCN)
		{
			this.packageId = packageId;
			this.storeUrl = storeUrl;
			this.storeUrlCN = storeUrlCN;
		}
	}
}
