/*
 * Pending purchase record, serialised to JSON through its public fields and keyed by serial. Its
 * creation date drives order expiry.
 */
using System;

internal class PaymentOrder
{
    public string itemType;
    public String serial;
    public DateTime creationDate;
    public PaymentOrder(){}

    public PaymentOrder(string serial, string itemType)
    {
        this.serial = serial;
        this.itemType = itemType;
    }

    public override string ToString()
    {
        return String.Format("ItemType: {0}, Serial: {1}", itemType, serial);
    }
}
