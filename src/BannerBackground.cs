/*
 * Before the first scene loads, builds a persistent overlay canvas holding a child Image with this
 * component, used as an opaque white strip along the bottom of the screen. The IronSource
 * banner-loaded event sets a flag, and Update enables or disables the image to match that flag.
 * When a purchase leaves the player premium, the strip is hidden, the event handler is removed and
 * the whole canvas is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaLio.Realbox;

public sealed class BannerBackground : Singleton<BannerBackground>
{    
    /// <summary>
    /// Set by Setup and checked first there, so a repeated call does not build a second canvas.
    /// </summary>
    static BannerBackground instance;

    Image image;

    /// <summary>
    /// Written by the banner callbacks and read every frame by Update; image.enabled holds what is
    /// actually shown.
    /// </summary>
    bool shouldShow;

    /// <summary>
    /// BeforeSceneLoad runs this before any scene loads, so the strip exists whichever scene opens
    /// first.
    /// </summary>
    [RuntimeInitializeOnLoadMethod ( RuntimeInitializeLoadType.BeforeSceneLoad )]
    static void Setup ()
    {
        if ( instance )
        {
            return;
        }

        var canvasGO = new GameObject ( "SYSTEM OBJECT BannerBackground", typeof ( Canvas ), typeof ( CanvasScaler ), typeof ( GraphicRaycaster ) );
        DontDestroyOnLoad ( canvasGO );
        var c = canvasGO.GetComponent<Canvas> ();
        c.renderMode = RenderMode.ScreenSpaceOverlay;
        // A sorting order of 1000 draws this canvas above overlay canvases with lower orders.
        c.sortingOrder = 1000;

        var canvasScaler = c.GetComponent<CanvasScaler> ();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.referenceResolution = new Vector2 ( 1080f, 1920f );
        // A match value of 1 scales by height alone, against a 1080 by 1920 portrait reference.
        canvasScaler.matchWidthOrHeight = 1f;
        canvasScaler.referencePixelsPerUnit = 100f;

        // Adding BannerBackground here runs its Awake, which lays out and disables the image,
        // before SetParent moves it under the canvas.
        instance = new GameObject ( "Image", typeof ( RectTransform ), typeof ( Image ), typeof ( BannerBackground ) ).GetComponent<BannerBackground> ();
        instance.transform.SetParent ( canvasGO.transform );
        instance.transform.SetAsLastSibling ();
    }

    protected override void Awake ()
    {
        base.Awake ();

        var panel = GetComponent<RectTransform> ();
        // Bottom-centre pivot with both anchors on the bottom edge keeps the strip 150 units tall,
        // resting on the screen bottom.
        panel.pivot = new Vector2 ( 0.5f, 0.0f );
        panel.anchorMin = Vector2.zero;
        panel.anchorMax = new Vector2 ( 1.0f, 0.0f );
        panel.localScale = Vector3.one;
        panel.localRotation = Quaternion.identity;
        panel.sizeDelta = new Vector2 ( Screen.width, 150.0f );
        panel.anchoredPosition = new Vector2 ( Screen.width * 0.5f, 0.0f );

        image = GetComponent<Image> ();
        image.color = new Color ( 1, 1, 1, 1f );
        image.enabled = false;
    }

    void OnBannerShow ()
    {
        shouldShow = true;
    }

    void OnBannerHide ()
    {
        shouldShow = false;
    }

    void Update ()
    {
        // Show or Hide runs only when the flag and the image disagree, so Show's store check runs
        // once per hidden-to-shown change, not every frame.
        if ( shouldShow )
        {
            if ( !image.enabled )
            {
                Show ();
            }
        }
        else
        {
            if ( image.enabled )
            {
                Hide ();
            }
        }
    }

    void Start ()
    {
        IronSourceEvents.onBannerAdLoadedEvent += OnBannerShow;
    }

    void Hide ()
    {
        image.enabled = false;
    }

    void Show ()
    {
        image.enabled = true;
        // Any exception from the store lookup is discarded, and the image stays enabled.
        try
        {
            if ( Store.GetStoreController ().products.WithID ( "towercolor_premium" ).hasReceipt
                 || Store.GetStoreController ().products.WithID ( "towercolor_premium_low" ).hasReceipt )
            {
                Analytics.SendDesignEvent ( "Glitch:PremiumBanner" );
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Does nothing unless the player is now premium; destroying the parent canvas also destroys
    /// this object.
    /// </summary>
    protected override void OnPurchased ( string productID )
    {
        if ( !Premium.IsPremium () )
        {
            return;
        }
        Hide ();
        IronSourceEvents.onBannerAdLoadedEvent -= OnBannerShow;

        Destroy ( transform.parent.gameObject );
    }

}
