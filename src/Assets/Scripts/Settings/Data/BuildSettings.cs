using Newtonsoft.Json;
using UnityEngine;

public class BuildSettings
{
    //---------------------------------------------------------------------------------------------------
    // 이미 제작된 하드 변경 불가 - 기본 정보
    //---------------------------------------------------------------------------------------------------
    public PublisherType PublisherType;

    // The default name is set based on KO_KR.
    public LocalizeAppName DefaultLocalizedAppName;
    public LocalizeAppName[] LocalizedAppNames;

    // 회사정보
    public string CompanyName;

    // 앱정보
    public string ProductName;
    public string AndroidBundleId;
    public string IosBundleId;
    public string KeyStoreName;
    public string KeyStorePass;
    public string KeyAliasName;
    public string KeyAliasPass;

    // 버전정보
    public string AndroidAppVersion;
    public int AndroidBundleVersionCode;
    public string IosAppVersion;
    public string IosBuildNumber;

    public string AppleId;
    public string FacebookAppId;

    // [자체 PatchConfig]
    public string PatchUrl_OneStore;
    public string OneStoreAppId;

    // 공유링크
    public string ShareLink;

    // 마지막 bundel version code
    public int ApkVersion_GOOGLE;
    public int ApkVersion_APPLE; // board도 version으로 체크

    // 서버정보
    public string ServerUrl_TEST;     // 테스트 서버
    public string ServerUrl_LIVE;     // 라이브 서버
    public int ServerPort;
    public int ServerChunk;

    //---------------------------------------------------------------------------------------------------
    // s3 링크		                                                                        
    //---------------------------------------------------------------------------------------------------

    public string LinkUrl_OUR_COMPANY;     // 회사정보
    public string LinkUrl_SUPPORT_MAIL;         // 고객센터 메일
    public string LinkUrl_KO_TERMS_OF_USE;    // 한국어 이용약관
    public string LinkUrl_EN_TERMS_OF_USE;    // 영어 이용약관
    public string LinkUrl_KO_PRIVACY;     // 한국어 개인정보 취급 방침
    public string LinkUrl_EN_PRIVACY;     // 영어 개인정보 취급 방침
    public string LinkUrl_Media_FACEBOOK;    // 미디어 페이스북
    public string LinkUrl_Media_YOUTUBE;    // 미디어 유튜브
    public string LinkUrl_DOWNLOAD;    // test download folder (MainTestScene)

    //---------------------------------------------------------------------------------------------------
    // Static properties
    //---------------------------------------------------------------------------------------------------
    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public string UrlEncodedProductName
    {
        get
        {
            return WWW.EscapeURL(ProductName);
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public string PatchUrl_GOOGLE // URL 패치시
    {
        get
        {
            // [자체 PatchConfig]
            if (string.IsNullOrEmpty(PatchUrl_OneStore) == false)
            {
                return PatchUrl_OneStore;
            }
            return "https://play.google.com/store/apps/details?id=" + AndroidBundleId;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public string PatchUrl_APPLE // URL 패치시
    {
        get { return "itms-apps://itunes.apple.com/app/id" + AppleId; }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsAdColonyOnly
    {
        get
        {
            return PublisherType == PublisherType.Beltenex || PublisherType == PublisherType.Beltenexmolpay;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsBannerEnabled
    {
        get
        {
            return PublisherType != PublisherType.Linevungle;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsAdmobBannerEnabled
    {
        get
        {
            return PublisherType != PublisherType.Linevungle && PublisherType != PublisherType.Beltenex && PublisherType != PublisherType.Beltenexmolpay;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsAdmobEnabled
    {
        get
        {
            return PublisherType != PublisherType.Linevungle && PublisherType != PublisherType.Beltenex && PublisherType != PublisherType.Beltenexmolpay;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsTapjoyEnabled
    {
        get
        {
            return PublisherType != PublisherType.Linevungle && PublisherType != PublisherType.Beltenex && PublisherType != PublisherType.Beltenexmolpay;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public bool IsAppsFlyerEnabled
    {
        get
        {
            return PublisherType == PublisherType.Beltenex || PublisherType == PublisherType.Beltenexmolpay;
        }
    }

    [JsonIgnore] // 다른 변수를 참조하는 변수에는 반드시 JsonIgnore를 걸어야 한다!
    public static BuildType Build
    {
        get
        {
            return Debug.isDebugBuild == true ? BuildType.Test : BuildType.Live;
        }
    }
}
