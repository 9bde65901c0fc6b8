/*
 * Empty lottery module type built on the generic activities module base.
 */
namespace SelviVio.Activities.Modules.Lottery
{
  public class LotteryModule : BaseActivitiesModule<LotteryModule>
  {
  }
}
