namespace Soarer.Properties {
    using System;
    
    
    /// <summary>
    ///   指定された型を厳密に指定したリソースを参照するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soarer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   ConsumerKey に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string ConsumerKey {
            get {
                return ResourceManager.GetString("ConsumerKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ConsumerSecret に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string ConsumerSecret {
            get {
                return ResourceManager.GetString("ConsumerSecret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GyazoImageUrlPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string GyazoImageUrlPattern {
            get {
                return ResourceManager.GetString("GyazoImageUrlPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GyazoPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string GyazoPattern {
            get {
                return ResourceManager.GetString("GyazoPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InstagramPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string InstagramPattern {
            get {
                return ResourceManager.GetString("InstagramPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   LastExceptionFileName に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string LastExceptionFileName {
            get {
                return ResourceManager.GetString("LastExceptionFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MetaTagPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MetaTagPattern {
            get {
                return ResourceManager.GetString("MetaTagPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MobypicturePattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MobypicturePattern {
            get {
                return ResourceManager.GetString("MobypicturePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NicoLivePattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string NicoLivePattern {
            get {
                return ResourceManager.GetString("NicoLivePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NicoSeigaPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string NicoSeigaPattern {
            get {
                return ResourceManager.GetString("NicoSeigaPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Nicovideo に類似した型 System.Drawing.Icon のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon Nicovideo {
            get {
                object obj = ResourceManager.GetObject("Nicovideo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   NicoVideoApiPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string NicoVideoApiPattern {
            get {
                return ResourceManager.GetString("NicoVideoApiPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NicoVideoPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string NicoVideoPattern {
            get {
                return ResourceManager.GetString("NicoVideoPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OfficialConsumerKey に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string OfficialConsumerKey {
            get {
                return ResourceManager.GetString("OfficialConsumerKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OfficialConsumerSecret に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string OfficialConsumerSecret {
            get {
                return ResourceManager.GetString("OfficialConsumerSecret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PhotozouPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string PhotozouPattern {
            get {
                return ResourceManager.GetString("PhotozouPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PixivPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string PixivPattern {
            get {
                return ResourceManager.GetString("PixivPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Soarer に類似した型 System.Drawing.Icon のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon Soarer {
            get {
                object obj = ResourceManager.GetObject("Soarer", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   SoarerFeedbackUrl に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SoarerFeedbackUrl {
            get {
                return ResourceManager.GetString("SoarerFeedbackUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SoarerUpdateCheckUrl に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SoarerUpdateCheckUrl {
            get {
                return ResourceManager.GetString("SoarerUpdateCheckUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SoarerUrl に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SoarerUrl {
            get {
                return ResourceManager.GetString("SoarerUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TumblrPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TumblrPattern {
            get {
                return ResourceManager.GetString("TumblrPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwipplePattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwipplePattern {
            get {
                return ResourceManager.GetString("TwipplePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitCastingPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitCastingPattern {
            get {
                return ResourceManager.GetString("TwitCastingPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitCastingShortenedPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitCastingShortenedPattern {
            get {
                return ResourceManager.GetString("TwitCastingShortenedPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitpicApiKey に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitpicApiKey {
            get {
                return ResourceManager.GetString("TwitpicApiKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitpicPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitpicPattern {
            get {
                return ResourceManager.GetString("TwitpicPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitterLogOutUrl に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitterLogOutUrl {
            get {
                return ResourceManager.GetString("TwitterLogOutUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TwitterUrlPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TwitterUrlPattern {
            get {
                return ResourceManager.GetString("TwitterUrlPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   VinePattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string VinePattern {
            get {
                return ResourceManager.GetString("VinePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   YfrogPattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string YfrogPattern {
            get {
                return ResourceManager.GetString("YfrogPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   YouTube に類似した型 System.Drawing.Icon のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon YouTube {
            get {
                object obj = ResourceManager.GetObject("YouTube", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   YouTubePattern に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string YouTubePattern {
            get {
                return ResourceManager.GetString("YouTubePattern", resourceCulture);
            }
        }
    }
}
