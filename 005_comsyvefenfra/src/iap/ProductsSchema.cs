/*
 * Plain data holders for purchase receipts: a general receipt, and an Android form carrying JSON,
 * payload and signature.
 */
using UnityEngine;

namespace com.syvefen.fra.iap
{
    public class Receipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    public class AndroidReceipt
    {
        public string json;
        public string developerPayload;
        public string signature;
    }
}
