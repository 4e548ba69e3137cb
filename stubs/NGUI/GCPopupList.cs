// Stands in for the maker's NGUI popup list: a UIPopupList that knows whether its item list is open (each click opens or closes it).
public class GCPopupList : UIPopupList
{
	bool m_is_open;

	public bool isOpen
	{
		get { return m_is_open; }
	}

	// Opens the item list, as NGUI's UIPopupList.Show does.
	public void Show()
	{
		m_is_open = true;
	}

	void OnClick()
	{
		m_is_open = !m_is_open;
	}
}
