/// <summary>
/// A component of a list element that shows one item of the list's data.
/// </summary>
public interface IListData
{
	void SetData(object data);
}
