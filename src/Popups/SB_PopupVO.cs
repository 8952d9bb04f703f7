namespace ValnoNor.Popups
{
	/// <summary>
	/// What to show in a popup: its type, and the Resources path of the prefab when it is not the type's own.
	/// </summary>
	public class SB_PopupVO
	{
		public int type;
		public string resource;
		public string title;
		public string text;

		public SB_PopupVO(int type, string resource, string title = "", string text = "")
		{
			this.type = type;
			this.resource = resource;
			this.title = title;
			this.text = text;
		}
	}
}
