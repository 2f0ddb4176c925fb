/*
 * Saved totals for one currency, kept as earned and spent counts rather than as a balance.
 */
using System;

[Serializable]
public class SaveCurrencyData
{
    private string _id;
    private int _amountEarned;
    private int _amountSpent;

    public SaveCurrencyData(string id)
    {
        _id = id;
    }

    public string Id { get { return _id; } }

    public int AmountEarned { get { return _amountEarned; } set { _amountEarned = value; } }
    public int AmountSpent { get { return _amountSpent; } set { _amountSpent = value; } }

    public int GetQuantity()
    {
        // Never negative: 5 earned and 8 spent yields 0.
        if (_amountEarned < _amountSpent)
        {
            return 0;
        }

        return _amountEarned - _amountSpent;
    }
}
