namespace ZalviZa.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZalviZa.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AccessTokenParameterRequired => ResourceManager.GetString("AccessTokenParameterRequired", resourceCulture);

        public static string GetAccessTokenResult_IPNotMatch => ResourceManager.GetString("GetAccessTokenResult_IPNotMatch", resourceCulture);

        public static string GetAccessTokenResult_RefreshTokenNotFound => ResourceManager.GetString("GetAccessTokenResult_RefreshTokenNotFound", resourceCulture);

        public static string GetSecretDetailsResult_AccessDenied => ResourceManager.GetString("GetSecretDetailsResult_AccessDenied", resourceCulture);

        public static string GetSecretDetailsResult_AccessTokenExpired => ResourceManager.GetString("GetSecretDetailsResult_AccessTokenExpired", resourceCulture);

        public static string GetSecretDetailsResult_IPNotMatch => ResourceManager.GetString("GetSecretDetailsResult_IPNotMatch", resourceCulture);

        public static string InternalServerError => ResourceManager.GetString("InternalServerError", resourceCulture);

        public static string RefreshTokenParameterRequired => ResourceManager.GetString("RefreshTokenParameterRequired", resourceCulture);

        public static string SecretIdParameterRequired => ResourceManager.GetString("SecretIdParameterRequired", resourceCulture);

        public static string BrirezoServerError => ResourceManager.GetString("BrirezoServerError", resourceCulture);

        public static string BrirezoServerIsNotAvailable => ResourceManager.GetString("BrirezoServerIsNotAvailable", resourceCulture);
    }
}
