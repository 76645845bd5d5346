using Soomla.Store;

// The store's goods: the lifetime good that removes the ads.
public class CoinsAsset : IStoreAssets
{
    public static LifetimeVG NO_ADS_LTVG = new LifetimeVG("pro_package", new PurchaseWithMarket("pro_package"));

    public PurchasableVirtualItem[] GetGoods()
    {
        return new PurchasableVirtualItem[] { NO_ADS_LTVG };
    }
}
