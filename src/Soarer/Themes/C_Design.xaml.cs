/*
 * Finds theme resource dictionaries among the application's merged dictionaries by the string
 * stored under their "Type" key ("ControlTheme" or "DesignTheme"), and replaces the matching
 * dictionary when a new one is assigned. DesignTheme can also load a dictionary from the Themes
 * folder through GetDictionary, so a caller can load one and assign it to Dictionary to switch
 * themes. GetValue reads a Brush by key and returns null when the lookup throws or the value is
 * not a Brush.
 */
namespace Soarer.Themes {
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;

	public class ControlTheme {

		// ResourceDictionary
		private static ResourceDictionary _Dictionary;
		private static ResourceDictionary Dictionary {
			get {
				// While nothing is cached, every get rescans the merged dictionaries. If several
				// carry the tag, the last one in the collection is kept.
				if (_Dictionary == null) {
				foreach (var dic in System.Windows.Application.Current.Resources.MergedDictionaries) {
					if (dic.Contains("Type") && dic["Type"] as string == "ControlTheme") {
						_Dictionary = dic;
					}
				}
				}
				return _Dictionary;
			}
			// Removes the tagged dictionary from the merged collection and appends the new one, so
			// the new one's resources take effect.
			set {
				var dics = System.Windows.Application.Current.Resources.MergedDictionaries;
				var _dic = new ResourceDictionary();
				foreach (var dic in dics) {
					if (dic.Contains("Type") && dic["Type"] as string == "ControlTheme") {
						_dic = dic;
					}
				}
				if (_dic != null) {
					dics.Remove(_dic);
				}
				dics.Add(value);
			}
		}

		// 値の取得
		private static Brush GetValue(string key) {
			try {
				return Dictionary[key] as Brush;
			}
			catch {
				return null;
			}
		}

		// 値の変更
		private static void SetValue(string key, Brush value) {
			Dictionary[key] = value;
		}

	}

	public class DesignTheme {

		// ResourceDictionary
		private static ResourceDictionary _Dictionary;
		public static ResourceDictionary Dictionary {
			get {
				if (_Dictionary == null) {
					foreach (var dic in System.Windows.Application.Current.Resources.MergedDictionaries) {
						if (dic.Contains("Type") && dic["Type"] as string == "DesignTheme") {
							_Dictionary = dic;
						}
					}
				}
				return _Dictionary;
			}
			set {
				var dics = System.Windows.Application.Current.Resources.MergedDictionaries;
				var _dic = new ResourceDictionary();
				foreach (var dic in dics) {
					if (dic.Contains("Type") && dic["Type"] as string == "DesignTheme") {
						_dic = dic;
					}
				}
				if (_dic != null) {
					dics.Remove(_dic);
				}
				dics.Add(value);
				// The cache is refreshed here, so later gets return the assigned dictionary
				// without rescanning.
				_Dictionary = value;
			}
		}

		// 値の取得
		private static Brush GetValue(string key) {
			try {
				return Dictionary[key] as Brush;
			}
			catch {
				return null;
			}
		}

		// 値の変更
		private static void SetValue(string key, Brush value) {
			Dictionary[key] = value;
		}

		/// <summary>
		/// The path is resolved under "Themes/" inside the application's own resources. Null comes
		/// back if loading fails or the loaded object is not a ResourceDictionary.
		/// </summary>
		public static ResourceDictionary GetDictionary(string path) {
			try {
				return Application.LoadComponent(new Uri("Themes/" + path, UriKind.Relative)) as ResourceDictionary;
			}
			catch {
				return null;
			}
		}

	}
}
