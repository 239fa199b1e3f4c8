// How the holding arm moves with a weapon.
public enum ArmInteraction
{
	aim,
	swing
}
