/*
 * Starts Tenjin only once age consent is given, opting in or out from analytics consent, both at
 * Start and whenever either GDPR consent event fires. A flag records a successful connect so that
 * resuming from pause reconnects. The static OnProcessPurchase unpacks a purchase receipt's nested
 * JSON into its json and signature fields and reports them to Tenjin as an Android transaction.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;

public sealed class TenjinHandler : Essential<TenjinHandler>
{
    const string API_KEY = "YOUR_TENJIN_API_KEY";

    /// <summary>
    /// Set only after a Connect call; it gates the reconnect in OnApplicationPause.
    /// </summary>
    bool initialized;

    void Start ()
    {
        GDPR.onAgeConsentChanged.AddListener ( OnAgeConsentChanged );
        GDPR.onAnalyticsConsentChanged.AddListener ( OnAnalyticsConsentChanged );

        // Without age consent nothing is sent; the listener added above covers consent that
        // arrives later.
        if ( GDPR.ageConsent )
        {
            var tenjin = Tenjin.getInstance ( API_KEY );
            if ( GDPR.analyticsConsent )
            {
                tenjin.OptIn ();
            }
            else
            {
                tenjin.OptOut ();
            }
            tenjin.Connect ();
            initialized = true;
        }
    }

    void OnAnalyticsConsentChanged ( bool consent )
    {
        if ( consent )
        {
            Tenjin.getInstance ( API_KEY ).OptIn ();
        }
        else
        {
            Tenjin.getInstance ( API_KEY ).OptOut ();
        }
    }

    void OnAgeConsentChanged ( bool consent )
    {
        if ( !consent )
        {
            return;
        }

        var tenjin = Tenjin.getInstance ( API_KEY );

        // Unlike Start, this path connects only when analytics consent is also given; otherwise
        // the SDK is opted out, not connected, and initialized keeps its value.
        if ( GDPR.analyticsConsent )
        {
            tenjin.OptIn ();
            tenjin.Connect ();
            initialized = true;
        }
        else
        {
            tenjin.OptOut ();
        }
    }

    void OnApplicationPause ( bool pause )
    {
        // pause is false on resume; reconnect only if a connect already happened.
        if ( !pause && initialized )
        {
            Tenjin.getInstance ( API_KEY ).Connect ();
        }
    }


    public static void OnProcessPurchase ( PurchaseEventArgs purchaseEventArgs )
    {
        try
        {
            var localizedPrice = purchaseEventArgs.purchasedProduct.metadata.localizedPrice;
            // Converts the decimal price to a double, so 4.99m becomes 4.99.
            var unitPrice = decimal.ToDouble ( localizedPrice );
            var currencyCode = purchaseEventArgs.purchasedProduct.metadata.isoCurrencyCode;
            // If decoding yields null, nothing is reported; a missing "Payload", "json" or
            // "signature" key or a wrong type throws instead, and the catch below logs a warning
            // rather than propagating.
            var googleReceipt = (Dictionary<string, object>)MiniJson.JsonDecode ( purchaseEventArgs.purchasedProduct.receipt );
            if ( googleReceipt == null )
            {
                return;
            }
            var payloadString = (string)googleReceipt[ "Payload" ];
            var productId = purchaseEventArgs.purchasedProduct.definition.id;

            var payloadDict = (Dictionary<string, object>)MiniJson.JsonDecode ( payloadString );
            var receipt = (string)payloadDict[ "json" ];
            var signature = (string)payloadDict[ "signature" ];
            // Quantity is fixed at 1 for each purchase event.
            CompletedAndroidPurchase ( productId, currencyCode, 1, unitPrice, receipt, signature );
        }
        catch ( Exception ex )
        {
            Debug.LogWarning ( "(TENJIN HANDLER) Failed to process purchase, encountered error " + ex );
        }
    }

    static void CompletedAndroidPurchase ( string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature )
    {
        var tenjin = Tenjin.getInstance ( API_KEY );
        // The Android form passes a null transaction id, while the iOS form below passes a null
        // signature.
        tenjin.Transaction ( ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature );
    }

    static void CompletedIosPurchase ( string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt )
    {
        var tenjin = Tenjin.getInstance ( API_KEY );
        tenjin.Transaction ( ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null );
    }
}
