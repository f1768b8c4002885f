// Stand-in for the EasyButtons inspector plug-in: a namespace only needs a type for `using EasyButtons;` to compile.
namespace EasyButtons
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class ButtonAttribute : System.Attribute { }
}
