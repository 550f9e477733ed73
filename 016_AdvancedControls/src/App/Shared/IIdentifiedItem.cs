/*
 * Item exposing a read-only GUID string and a read-only text.
 */
using System;

namespace App.Shared
{
    public interface IIdentifiedItem
    {
        String Guid { get; }

        String Text { get; }
    }
}
