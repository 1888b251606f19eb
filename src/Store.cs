/*
 * Registers both premium product ids with Unity IAP before the first scene loads, with a fresh
 * Store as the listener, then keeps the controller that initialisation hands back. Purchases are
 * started through that controller, and a successful one is passed first to TenjinHandler for
 * attribution, then to Neuron.Purchased with the product id, and is answered Complete. A failed
 * purchase is only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace PeldaLio.Realbox
{
    /// <summary>
    /// In-app purchases through Unity IAP.
    /// </summary>
    public sealed class Store : IStoreListener
    {
        public const string PREMIUM = "towercolor_premium";
        public const string PREMIUM_LOW = "towercolor_premium_low";

        private static IStoreController controller;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            controller = null;
            UnityPurchasing.Initialize(new Store(), PREMIUM, PREMIUM_LOW);
        }

        public static IStoreController GetStoreController()
        {
            return controller;
        }

        public static void Purchase(string productID)
        {
            // This must wait for OnInitialized: until then controller is null, so this call throws
            // a NullReferenceException.
            controller.InitiatePurchase(productID);
        }

        public void OnInitialized(IStoreController storeController)
        {
            controller = storeController;
        }

        /// <summary>
        /// A paid purchase: report it to attribution and tell the game.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            TenjinHandler.OnProcessPurchase(e);
            Neuron.Purchased(e.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed: " + reason);
        }
    }
}
