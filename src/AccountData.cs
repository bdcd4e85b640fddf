using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The player's linked account ids and every purchase or prize already granted, so a store that
/// delivers the same purchase again does not grant it twice. Saved under "AccountData" as
/// {"FacebookId": "...", "GooglePlayId": "...", "Transactions": [{"Id": ..., "Token": ..., "Receipt": ...}]};
/// an id that was never set is left out.
/// </summary>
public class AccountData
{
    /// <summary>
    /// The receipt that MultiplayerPrizeDialog records for a tournament prize. A prize was not paid
    /// for, so it does not count as a good transaction.
    /// </summary>
    private const string _PrizeReceipt = "Grantoo";

    /// <summary>
    /// One granted purchase or prize: the store's transaction id (what HasRecordedTransaction
    /// looks for), its purchase token, and the receipt as text.
    /// </summary>
    public class Transaction
    {
        public Transaction(string inId, string inToken, string inReceipt)
        {
            Id = inId;
            Token = inToken;
            Receipt = inReceipt;
        }

        internal Transaction(JSONClass inJSON)
        {
            Id = inJSON["Id"].Value;
            Token = inJSON["Token"].Value;
            Receipt = inJSON["Receipt"].Value;
        }

        public string Id { get; private set; }
        public string Token { get; private set; }
        public string Receipt { get; private set; }

        internal JSONClass GetAsJSON()
        {
            JSONClass json = new JSONClass();
            json["Id"] = Id ?? string.Empty;
            json["Token"] = Token ?? string.Empty;
            json["Receipt"] = Receipt ?? string.Empty;
            return json;
        }
    }

    public AccountData()
    {
        Transactions = new List<Transaction>();
    }

    public AccountData(JSONClass inJSON) : this()
    {
        string id;
        if (inJSON.TryGetValue("FacebookId", out id))
        {
            FacebookId = id;
        }
        if (inJSON.TryGetValue("GooglePlayId", out id))
        {
            GooglePlayId = id;
        }

        JSONArray transactions;
        if (inJSON.TryGetValue("Transactions", out transactions))
        {
            foreach (JSONNode transactionNode in transactions)
            {
                JSONClass transactionJSON = transactionNode.AsObject;
                if (transactionJSON != null)
                {
                    Transactions.Add(new Transaction(transactionJSON));
                }
            }
        }
    }

    public string FacebookId { get; set; }
    public string GooglePlayId { get; set; }

    public List<Transaction> Transactions { get; private set; }

    /// <summary>
    /// True once a real purchase has been recorded; tournament prizes do not count.
    /// </summary>
    public bool HasGoodTransactions
    {
        get
        {
            foreach (Transaction transaction in Transactions)
            {
                if (!string.IsNullOrEmpty(transaction.Receipt) && transaction.Receipt != _PrizeReceipt)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A transaction whose id is already recorded is not added again.
    /// </summary>
    public void RecordTransaction(Transaction inTransaction)
    {
        if (!HasRecordedTransaction(inTransaction.Id))
        {
            Transactions.Add(inTransaction);
        }
    }

    public bool HasRecordedTransaction(string inTransactionId)
    {
        foreach (Transaction transaction in Transactions)
        {
            if (transaction.Id == inTransactionId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when every transaction of inOther is recorded here too.
    /// </summary>
    public bool HasAllTransactions(AccountData inOther)
    {
        foreach (Transaction transaction in inOther.Transactions)
        {
            if (!HasRecordedTransaction(transaction.Id))
            {
                return false;
            }
        }
        return true;
    }

    public JSONClass GetAsJSON()
    {
        JSONClass json = new JSONClass();
        if (!string.IsNullOrEmpty(FacebookId))
        {
            json["FacebookId"] = FacebookId;
        }
        if (!string.IsNullOrEmpty(GooglePlayId))
        {
            json["GooglePlayId"] = GooglePlayId;
        }

        JSONArray transactions = new JSONArray();
        foreach (Transaction transaction in Transactions)
        {
            transactions.Add(transaction.GetAsJSON());
        }
        json["Transactions"] = transactions;
        return json;
    }
}
