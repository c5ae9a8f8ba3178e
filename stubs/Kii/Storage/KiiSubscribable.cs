// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiSubscribable, what push subscriptions target.
namespace KiiCorp.Cloud.Storage
{
    public interface KiiSubscribable
    {
    }
}
