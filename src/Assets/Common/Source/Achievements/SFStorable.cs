namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// This class represents a storable achievement. This means that the achievement is stored (locally)
	/// on the device. The achievement can later be loaded back from storage when the user reopens the app.
	/// </summary>
    abstract class SFStorable
    {
    }
}
