namespace Nitra.Runtime.Binding
{
    // The scope that a declaration's ContainingScope carries.
    public class TableScope
    {
    }
}
