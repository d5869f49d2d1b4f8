/*
 * Keeps purchase receipts waiting for recovery in two lists, one for gems and one for items,
 * stored as JSON under two PlayerPrefs keys. Each public method first loads the lists from
 * PlayerPrefs, but only once per instance. Methods that change a list write both lists straight
 * back, so the stored copy follows each add or remove.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using UnityEngine;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class ReceiptToRecover
    {
        public int ItemId;
        public string Receipt;
        public string EncodedSignature;

        /// <summary>
        /// ItemId stays 0, which AddReceipt uses to file the receipt as a gem receipt.
        /// </summary>
        public static ReceiptToRecover CreateGemReceipt(string receipt, string encodedSignature)
        {
            return new ReceiptToRecover{ Receipt = receipt, EncodedSignature = encodedSignature };
        }

        public static ReceiptToRecover CreateItemReceipt(int itemId, string receipt, string encodedSignature)
        {
            return new ReceiptToRecover{ ItemId = itemId, Receipt = receipt, EncodedSignature = encodedSignature };
        }
    }

    public class InAppPurchaseRecovery
    {
        private const string PlayerPrefsGemReceiptsKey = "GemReceipts";
        private const string PlayerPrefsItemReceiptsKey = "ItemReceipts";

        private List<ReceiptToRecover> _gemsReceipts;
        private List<ReceiptToRecover> _itemReceipts;

        /// <summary>
        /// ItemId above 0 goes to the item list, and 0 or below goes to the gem list. Both lists
        /// are written back right away.
        /// </summary>
        public void AddReceipt(ReceiptToRecover receipt)
        {
            LoadReceipts();

            if (receipt.ItemId > 0)
            {
                _itemReceipts.Add(receipt);
            }
            else
            {
                _gemsReceipts.Add(receipt);
            }

            StoreReceipts();
        }

        /// <summary>
        /// Remove the given receipt from storage.
        /// </summary>
        public void RemoveReceipt(string receipt)
        {
            // Every entry whose receipt text matches is removed from both lists, then both lists
            // are stored again.
            LoadReceipts();
            RemoveReceiptFromList(_gemsReceipts, receipt);
            RemoveReceiptFromList(_itemReceipts, receipt);
            StoreReceipts();
        }

        /// <summary>
        /// Returns the cached list itself, so changes through it are not written to PlayerPrefs
        /// until the next add or remove.
        /// </summary>
        public List<ReceiptToRecover> GetGemReceipts()
        {
            LoadReceipts();
            return _gemsReceipts;
        }

        public List<ReceiptToRecover> GetItemReceipts()
        {
            LoadReceipts();
            return _itemReceipts;
        }

        private void StoreReceipts()
        {
            Loggers.Game.Trace("Storing IAP Receipts {0}, {1}", _gemsReceipts.Count, _itemReceipts.Count);
            PlayerPrefs.SetString(PlayerPrefsGemReceiptsKey, JsonConvert.SerializeObject(_gemsReceipts, Formatting.None));
            PlayerPrefs.SetString(PlayerPrefsItemReceiptsKey, JsonConvert.SerializeObject(_itemReceipts, Formatting.None));
        }

        /// <summary>
        /// Each list is read only while its field is null. After the first load, the in-memory copy
        /// is used and PlayerPrefs is not read again.
        /// </summary>
        private void LoadReceipts()
        {
            if (_gemsReceipts == null)
            {
                _gemsReceipts = RecoverReceiptsFromPlayerPrefs(PlayerPrefsGemReceiptsKey);
            }
            if (_itemReceipts == null)
            {
                _itemReceipts = RecoverReceiptsFromPlayerPrefs(PlayerPrefsItemReceiptsKey);
            }
            Loggers.Game.Trace("Loaded IAP receipts {0}, {1}", _gemsReceipts.Count, _itemReceipts.Count);
        }

        private static void RemoveReceiptFromList(List<ReceiptToRecover> receipts, string receipt)
        {
            for (int i = receipts.Count - 1; i >= 0; i--)
            {
                if (receipts[i].Receipt == receipt)
                {
                    receipts.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A missing key gives an empty list, so a first run starts with nothing to recover.
        /// </summary>
        private static List<ReceiptToRecover> RecoverReceiptsFromPlayerPrefs(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                var receiptJson = PlayerPrefs.GetString(key);
                return JsonConvert.DeserializeObject<List<ReceiptToRecover>>(receiptJson);
            }
            else
            {
                return new List<ReceiptToRecover>();
            }
        }

        /// <summary>
        /// True when either list holds at least one receipt, for example 0 gem and 1 item receipts.
        /// </summary>
        public bool HasPendingReceipts()
        {
            LoadReceipts();
            return (_gemsReceipts.Count + _itemReceipts.Count > 0);
        }
    }
}
