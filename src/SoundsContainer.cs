/// <summary>
/// Keeps sound elements in step with the robot by listening to SoundsEvent while alive, requesting
/// built-in and user sounds, and seeding the list with a fixed byte array; removing element 0
/// deletes sound 1.
/// </summary>
public class SoundsContainer : ElementContainer
{
	private void Awake()
	{
		RoboInterface.SoundsEvent += RefreshElements;
		RoboInterface.RequestSounds();
		RoboInterface.RequestUserSounds();
		RefreshElements(new byte[] { 255, 3 });
	}

	private void OnDestroy()
	{
		RoboInterface.SoundsEvent -= RefreshElements;
	}

	public override void RefreshElements(byte[] available)
	{
		base.RefreshElements(available);
	}

	public override void ElementRemoved(ObjectCreator creator)
	{
		RoboInterface.DeleteSound((byte)(creator.elementIndex + 1));
	}
}
