/// <summary>
/// Confirmation popup that blocks input for three seconds after it shows; confirming dismisses it
/// and calls Main.save(true, true).
/// </summary>
public class PopupCloudSaveConfirmation : PopupBase
{
    public void on_confirm_click()
	{
        dismiss();
        Main.save(true, true);
    }

	protected override void on_show_start()
	{
		base.on_show_start();
		disable_input(this);
        GameHelper.wait_to_call(this, () => { enable_input(this); }, 3f, false);
	}
}
