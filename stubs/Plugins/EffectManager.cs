// Stand-in for TextFx's EffectManager: the two TextFx demo data classes only hold fields of this type.
namespace TextFx
{
	public class EffectManager
	{
	}
}
