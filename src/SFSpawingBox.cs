/// <summary>
/// A breakable box that releases something when SFBreakableScripted breaks it.
/// </summary>
public interface SFSpawingBox
{
    void SpawnItem();
}
