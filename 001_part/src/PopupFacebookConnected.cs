/// <summary>
/// On dismissal, hands the Facebook login reward to the popup manager.
/// </summary>
public class PopupFacebookConnected : PopupTimed
{
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        var reward = FacebookRewardManager.LoginReward;
        PopupManager.handle_reward(reward, false, UIShowSource.PopupFacebookConnected);
    }
}
