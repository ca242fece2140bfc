// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension): the interfaces a purchasing module,
// a store configuration and a store extension implement.
namespace UnityEngine.Purchasing.Extension
{
    /// <summary>What ConfigurationBuilder.Instance takes; StandardPurchasingModule is the only one.</summary>
    public interface IPurchasingModule { }

    /// <summary>What ConfigurationBuilder.Configure&lt;T&gt; hands out.</summary>
    public interface IStoreConfiguration { }

    /// <summary>What IExtensionProvider.GetExtension&lt;T&gt; hands out.</summary>
    public interface IStoreExtension { }
}
