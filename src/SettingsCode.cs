/*
 * Holds the element index and data holder a settings panel edits; assigning a holder also sets
 * WorkspaceCode.projectChanged.
 */
using UnityEngine;

public class SettingsCode : MonoBehaviour
{
	private int elementIndex_;
	private DataHolder holder_;

	public virtual int elementIndex
	{
		get
		{
			return elementIndex_;
		}
		set
		{
			elementIndex_ = value;
		}
	}

	public virtual DataHolder holder
	{
		get
		{
			return holder_;
		}
		set
		{
			WorkspaceCode.projectChanged = true;
			holder_ = value;
		}
	}
}
