/*
 * Delegate type that returns an XmlDocument for an integer theme hash code.
 */
using System.Xml;

namespace App.Runtime
{
    public delegate XmlDocument XmlThemeLoader(int themeHashCode);
}
