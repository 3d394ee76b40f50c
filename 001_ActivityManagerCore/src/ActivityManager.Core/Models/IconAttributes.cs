using System;

namespace ActivityManager.Core.Models
{
    /// <summary>The Font Awesome name of a FontAwesomeIcon value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IconIdAttribute : Attribute
    {
        public IconIdAttribute(string id) { Id = id; }
        public string Id { get; }
    }

    /// <summary>The Font Awesome category of a FontAwesomeIcon value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IconCategoryAttribute : Attribute
    {
        public IconCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }
}
