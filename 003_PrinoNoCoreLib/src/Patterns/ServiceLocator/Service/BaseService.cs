/*
 * Base for plain C# services that register under TApi from their constructor and unregister in the
 * finalizer. Service returns the registered instance, or else constructs a TImpl whose base
 * constructor registers it for later calls.
 */
namespace PrinoNo.CoreLib.Patterns.ServiceLocator.Service
{
    using PrinoNo.CoreLib.Patterns.ServiceLocator.Locator;

    public abstract class BaseService<TApi, TImpl> : IService 
        where TImpl : TApi, new() 
        where TApi : IService
    {
        public static TApi Service => ServiceLocator.HasService<TApi>() ?
                                      ServiceLocator.Get<TApi>() :
                                      new TImpl();

        protected BaseService()
        {
            ServiceLocator.Register<TApi>(this);
        }

        ~BaseService()
        {
            ServiceLocator.Unregister<TApi>();
        }
    }
}
