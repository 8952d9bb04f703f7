/*
 * When the view initialises, fills the child legals text field with copy read from the config XML.
 */
using UnityEngine;

using ValnoNor.Base;
using ValnoNor.Utils;

namespace ValnoNor.Footer
{
	public class ParentsAreaFooter : SB_BaseView
	{
		private SB_TextField footerTextField;
		
		public ParentsAreaFooter()
		{
		}
		
		protected override void Init ()
		{	
			footerTextField = transform.Find("legals").gameObject.GetComponent<SB_TextField>();
			footerTextField.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/parents/text" , "legals","id");
				
		}
		
	}
}
