#pragma warning disable 1591

namespace BelveVel.Droid {
	
	
	/// <summary>
	///  This code is generated at compile time and contains an index of all resource ids.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Drawable {
			public const int novalid = 2131231395;
			public const int novalid2 = 2131231396;
			public const int novalid3 = 2131231397;
		}
		
		public partial class Id {
			public const int btnClick = 2131361792;
			public const int btnPreView = 2131361793;
			public const int btnReTake = 2131361794;
			public const int camera_preview = 2131361795;
		}
		
		public partial class Layout {
			public const int Camera_Main = 2131558400;
			public const int dialog = 2131558401;
			public const int dialog2 = 2131558402;
			public const int dialog3 = 2131558403;
			public const int Tabbar = 2131558404;
			public const int Toolbar = 2131558405;
		}
		
		public partial class Mipmap {
			public const int arc_back = 2131623936;
			public const int arc_front = 2131623937;
			public const int arc_pic = 2131623938;
			public const int ic_logo = 2131623939;
			public const int id_back = 2131623940;
			public const int id_front = 2131623941;
			public const int id_pic = 2131623942;
			public const int pp_back = 2131623943;
			public const int pp_front = 2131623944;
			public const int pp_pic = 2131623945;
		}
		
		public partial class Style {
			public const int MainTheme = 2131886080;
		}
	}
}
#pragma warning restore 1591
