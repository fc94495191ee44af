/// <summary>
/// Static helpers for layer indices: IsAttachedLayer is true only for indices 10 and 15, and
/// GetAttachedLayerMask sets bits 10 and 15, giving 1024 + 32768 = 33792.
/// </summary>
public static class BubbleLayer
{
	public const int IgnoreLayerIndex = 2;
	public const int AttachedLayerIndex2 = 15;
	public const int AttachedLayerIndex1 = 10;
	public const int AmmoLayerIndex = 8;
	public const int HangLayerIndex = 9;
	public const int WallLayerIndex = 20;
	
	public static bool IsAttachedLayer(int inLayer)
	{
		switch (inLayer)
		{
			case AttachedLayerIndex1:
			case AttachedLayerIndex2:
				return true;
			default:
				return false;
		}
	}
	
	public static int GetAttachedLayerMask()
	{
		return (1 << AttachedLayerIndex1) | (1 << AttachedLayerIndex2);
	}
}
