/*
 * Runs the in-game coin shop on Unity IAP. Start registers five consumable packs and begins store
 * initialization, and each OnClick_Buy handler locks the shop buttons, starts the activity
 * indicator and asks the store for a purchase. The store answers through the IStoreListener
 * callbacks: OnInitialized keeps the controller and extension provider that BuyProductId needs,
 * ProcessPurchase credits coins through MoneyManager and animates the counter, and the failure
 * callbacks release the lock. Each path that ends a purchase attempt calls ToggleButtons(true) and
 * stops the indicator; without that the shop would stay locked.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

namespace _Scripts
{
    public class MarketManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Set only by OnInitialized; while it is null, IsInitialized is false and every buy
        /// request is refused locally.
        /// </summary>
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;
        /// <summary>
        /// These IDs are registered with the builder and compared again in ProcessPurchase, so both
        /// places read the same constants.
        /// </summary>
        private const string KProductIdMini = "pb_mini_pack";
        private const string KProductIdMidi = "pb_midi_pack";
        private const string KProductIdMaxi = "pb_maxi_pack";
        private const string KProductIdGiant = "pb_giant_pack";
        private const string KProductIdSerious = "pb_serious_pack";

        /// <summary>
        /// Shows the coin balance; AnimateScore rewrites it after each purchase.
        /// </summary>
        [SerializeField] private Text _coinText;
        [SerializeField] private Button _menuButton;
        [SerializeField] private Button _miniButton;
        [SerializeField] private Button _midiButton;
        [SerializeField] private Button _maxiButton;
        [SerializeField] private Button _giantButton;
        [SerializeField] private Button _seriousButton;
        
        /// <summary>
        /// Initialization is asynchronous, so the buttons are enabled right away even though a buy
        /// before OnInitialized arrives is rejected by BuyProductId.
        /// </summary>
        private void Start()
        {
            if (_storeController == null)
            {
                InitializePurchasing();
            }
            _coinText.text = string.Empty + MoneyManager.GetCoins();
            ToggleButtons(true);
            // Sets the spinner style used by the Start/StopActivityIndicator calls around
            // purchases; the style applies on Android.
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        }

        private void InitializePurchasing()
        {
            // Skips a second UnityPurchasing.Initialize call once the controller and extensions
            // are held.
            if (IsInitialized())
            {
                return;
            }
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(KProductIdMini, ProductType.Consumable);
            builder.AddProduct(KProductIdMidi, ProductType.Consumable);
            builder.AddProduct(KProductIdMaxi, ProductType.Consumable);
            builder.AddProduct(KProductIdGiant, ProductType.Consumable);
            builder.AddProduct(KProductIdSerious, ProductType.Consumable);
            // Returns at once; the result arrives later through OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }
        
        private bool IsInitialized()
        {
            return _storeController != null && _storeExtensionProvider != null;
        }

        /// <summary>
        /// Each buy handler disables the buttons first so another tap cannot start a second
        /// purchase while this one is pending.
        /// </summary>
        public void OnClick_BuyMini()
        {
            ToggleButtons(false);
            BuyProductId(KProductIdMini);
        }
        
        public void OnClick_BuyMidi()
        {
            ToggleButtons(false);
            BuyProductId(KProductIdMidi);
        }
        
        public void OnClick_BuyMaxi()
        {
            ToggleButtons(false);
            BuyProductId(KProductIdMaxi);
        }

        public void OnCLick_BuyGiant()
        {
            ToggleButtons(false);
            BuyProductId(KProductIdGiant);
        }
        
        public void OnCLick_BuySerious()
        {
            ToggleButtons(false);
            BuyProductId(KProductIdSerious);
        }
        
        /// <summary>
        /// Plays the tap sound and starts the spinner before checking anything, so both failure
        /// branches must undo the spinner and the button lock themselves, because no store callback
        /// follows them.
        /// </summary>
        private void BuyProductId(string productId)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            Handheld.StartActivityIndicator();
            if (IsInitialized())
            {
                var product = _storeController.products.WithID(productId);
                // WithID gives null for an ID not registered in InitializePurchasing;
                // availableToPurchase is false when the store cannot sell the product.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // The outcome comes back through ProcessPurchase or OnPurchaseFailed, which
                    // restore the buttons and stop the spinner.
                    _storeController.InitiatePurchase(product);
                }
                else
                {
                    ToggleButtons(true);
                    Handheld.StopActivityIndicator();
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                ToggleButtons(true);
                Handheld.StopActivityIndicator();
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");
            _storeController = controller;
            _storeExtensionProvider = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
            // Without a working store the market is left by loading scene 0, the same target as
            // the back button.
            OnClick_Back();
        }
        
        /// <summary>
        /// Picks the coin grant by product ID: mini 5000, midi 10000, maxi 50000, giant 100000,
        /// serious 1000000. The balance before crediting is kept so the counter animates from it;
        /// for example 1200 coins plus a mini pack counts from 1200 to 6200 over 0.4 seconds.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            if (string.Equals(args.purchasedProduct.definition.id, KProductIdMini))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                var tempCoins = MoneyManager.GetCoins();
                // AddCoins changes nothing when the stored balance fails verification, and the
                // animation then runs from 0 to 0.
                MoneyManager.AddCoins(5000);
                StartCoroutine(AnimateScore(tempCoins, MoneyManager.GetCoins(), 0.4f));
            }
            else if (string.Equals(args.purchasedProduct.definition.id, KProductIdMidi))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                var tempCoins = MoneyManager.GetCoins();
                MoneyManager.AddCoins(10000);
                StartCoroutine(AnimateScore(tempCoins, MoneyManager.GetCoins(), 0.4f));
            }
            else if (string.Equals(args.purchasedProduct.definition.id, KProductIdMaxi))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                var tempCoins = MoneyManager.GetCoins();
                MoneyManager.AddCoins(50000);
                StartCoroutine(AnimateScore(tempCoins, MoneyManager.GetCoins(), 0.4f));
            }
            else if (string.Equals(args.purchasedProduct.definition.id, KProductIdGiant))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                var tempCoins = MoneyManager.GetCoins();
                MoneyManager.AddCoins(100000);
                StartCoroutine(AnimateScore(tempCoins, MoneyManager.GetCoins(), 0.4f));
            }
            else if (string.Equals(args.purchasedProduct.definition.id, KProductIdSerious))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                var tempCoins = MoneyManager.GetCoins();
                MoneyManager.AddCoins(1000000);
                StartCoroutine(AnimateScore(tempCoins, MoneyManager.GetCoins(), 0.4f));
            }
            else
            {
                // An unknown ID grants nothing but still falls through to Complete below.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
            ToggleButtons(true);
            Handheld.StopActivityIndicator();
            // Complete tells Unity IAP the consumable has been delivered, so the store does not
            // hand this purchase back again.
            return PurchaseProcessingResult.Complete;
        }
        
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            ToggleButtons(true);
            Handheld.StopActivityIndicator();
            // Logs storeSpecificId rather than the product ID used elsewhere.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }

        public void OnClick_Back()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Switches the Button components, not their GameObjects, so the buttons stay visible while
        /// ignoring clicks.
        /// </summary>
        private void ToggleButtons(bool isOn)
        {
            _menuButton.enabled = isOn;
            _miniButton.enabled = isOn;
            _midiButton.enabled = isOn;
            _maxiButton.enabled = isOn;
            _giantButton.enabled = isOn;
            _seriousButton.enabled = isOn;
        }
        
        /// <summary>
        /// Steps by Time.fixedDeltaTime once per fixed update, so with a 0.02 s step a 0.4 s run
        /// takes about 20 frames. Mathf.Lerp clamps t to 1, so the last pass, where lerpTime may
        /// overshoot duration, shows exactly endValue.
        /// </summary>
        private IEnumerator AnimateScore(float startPoints, float endValue, float duration)
        {
            var lerpTime = 0.0f;
            while (lerpTime < duration)
            {
                lerpTime += Time.fixedDeltaTime;
                var points = (int)Mathf.Floor(Mathf.Lerp(startPoints, endValue, lerpTime / duration));
                _coinText.text = string.Empty + points;
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
