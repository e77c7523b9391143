/*
 * Holds fixed float constants named as attribute ceilings, with fill given as a range from 2 to 8.
 */
namespace DataStructure
{
	public class AttributeMaxValue 
	{
		public const float Damage = 2000;
		public const float HP = 14000;
		public const float FillMin = 2;
		public const float FillMax = 8;
		public const float Speed = 80;
		public const float Defense = 160;
    }
}
