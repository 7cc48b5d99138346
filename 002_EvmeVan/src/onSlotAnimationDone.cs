/// <summary>
/// Callback type that receives a slot index and returns nothing.
/// </summary>
public delegate void onSlotAnimationDone(int _slotIndex);
