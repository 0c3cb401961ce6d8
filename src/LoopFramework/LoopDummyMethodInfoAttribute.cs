using System;

namespace LoopFramework
{
    /// <summary>
    /// Describes a public LoopWrapper member to the generator of the "LoopWrapperDummy" stand-in
    /// of the API: the C# text of the dummy body, argument list and return type, or IsHidden to
    /// leave the member out. It has no effect at run time.
    /// </summary>
    public class LoopDummyMethodInfoAttribute : Attribute
    {
        public bool IsHidden { get; set; }
        public string DummyBody { get; set; }
        public string DummyArgs { get; set; }
        public string DummyReturnType { get; set; }
    }
}
