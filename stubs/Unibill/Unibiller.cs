// Stand-in for the Unibill billing plug-in: answers unpaid (purchases fail, restoring finds nothing) unless a test sets testPaid.
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public class PurchasableItem {
    public string Id { get; private set; }
    public PurchasableItem(string id) { Id = id; }
}

public static class Unibiller {
    // Only a test's own call sets this: purchases then succeed and count up.
    public static bool testPaid;

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete, onPurchaseCancelled, onPurchaseFailed;
    public static event Action<bool> onTransactionsRestored;

    private static Dictionary<string, int> _counts = new Dictionary<string, int>();

    // The store's records of a test's purchases, forgotten by the test when it ends.
    public static void testForget() { _counts.Clear(); }

    public static void Initialise() { raise(onBillerReady, UnibillState.SUCCESS); }

    public static void initiatePurchase(string id) {
        PurchasableItem item = new PurchasableItem(id);
        if (!testPaid) {
            raise(onPurchaseFailed, item);
            return;
        }
        _counts[id] = GetPurchaseCount(id) + 1;
        raise(onPurchaseComplete, item);
    }

    public static void restoreTransactions() { raise(onTransactionsRestored, true); }

    public static int GetPurchaseCount(string id) {
        int n;
        _counts.TryGetValue(id, out n);
        return n;
    }

    // Handlers of destroyed behaviours (an earlier run's managers) are skipped.
    private static void raise<T>(Action<T> handlers, T arg) {
        if (handlers == null) return;
        foreach (Action<T> h in handlers.GetInvocationList()) {
            UnityEngine.Object o = h.Target as UnityEngine.Object;
            if ((object)o != null && !o) continue;
            h(arg);
        }
    }
}
