// Stand-in for the HOTween tweening library: only the namespace Holoville.HOTween.Core, which src/ imports but does not use.
namespace Holoville.HOTween.Core
{
    internal static class Placeholder { }
}
