/*
 * Empty module class; all its behaviour comes from BaseActivitiesModule, parameterised with
 * itself.
 */
namespace SelviVio.Activities.Modules.Marketing {
	public class MarketingModule : BaseActivitiesModule<MarketingModule> {
	}
}
