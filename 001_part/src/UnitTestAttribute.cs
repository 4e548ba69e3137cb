using System;

namespace UNITY_EDITOR
{
    /// <summary>
    /// Marks a unit_test_ method; is_setup marks the one UnitTestManager runs first. The manager
    /// finds tests by name, so the mark itself changes nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UnitTestAttribute : Attribute
    {
        public UnitTestAttribute(bool is_setup = false)
        {
        }
    }
}
