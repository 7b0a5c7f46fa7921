// Where a food is: in front of the dragon, back in the basket, or between them.
public enum EnumFoodPositionState
{
    InEatableArea,
    InBasket,
    InUnEatableArea,
}
