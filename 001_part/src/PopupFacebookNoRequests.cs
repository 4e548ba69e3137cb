/// <summary>
/// Dismisses and opens the Facebook request flow for crate keys.
/// </summary>
public class PopupFacebookNoRequests : PopupBase
{
    public void on_facebook_request_click()
    {
        dismiss();
        show_facebook_request(PlayerResourceType.CrateKey);
    }
}
