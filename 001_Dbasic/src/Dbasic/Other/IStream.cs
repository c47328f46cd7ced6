/*
 * IStream lets any open stream be closed alike; SWrapObject pairs an object with its CClassInfo.
 */
using System;

namespace Dbasic.Other
{
    public interface IStream
    {
        void Close();
    }

    public struct SWrapObject
    {
        public object Object;
        public CClassInfo ClassInfo;
    }
}
