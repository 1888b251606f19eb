using UnityEngine.UI;

namespace PeldaLio.Realbox
{
    /// <summary>
    /// Premium button: buys premium, and hides once the player has it.
    /// </summary>
    public sealed class Premium : Singleton<Premium>
    {
        protected override void Awake()
        {
            base.Awake();
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Store.Purchase(Store.PREMIUM);
        }

        protected override void OnPurchased(string productID)
        {
            gameObject.SetActive(!IsPremium());
        }

        /// <summary>
        /// Does the player hold a receipt of either premium product?
        /// </summary>
        public static bool IsPremium()
        {
            UnityEngine.Purchasing.IStoreController controller = Store.GetStoreController();
            return controller != null && (controller.products.WithID(Store.PREMIUM).hasReceipt || controller.products.WithID(Store.PREMIUM_LOW).hasReceipt);
        }
    }
}
