// What a player holds in a hand.
public enum ItemType { None, Pliers, Pot, Dynamite, EldritchStaff }
