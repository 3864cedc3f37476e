// How a real-money purchase ended, as IAPManager reports it to its callers.
public enum PurchaseState {
    Bought,
    Canceled,
    Failed
}
