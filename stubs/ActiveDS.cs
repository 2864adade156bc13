// Stand-in for the ActiveDs COM interop assembly (tlbimp of activeds.tlb, namespace ActiveDS): only the members this library calls.
// The interfaces carry the type library's IIDs and are dispatch interfaces, so on Windows the calls reach the
// ADSI objects behind DirectoryEntry.NativeObject by name; elsewhere no ADSI object exists and nothing reaches them.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ActiveDS
{
    /// <summary>ADSI user object (IADsUser).</summary>
    [ComImport]
    [Guid("3E37E320-17E2-11CF-ABC4-02608C9E7553")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IADsUser
    {
        /// <summary>The relative name of the user object.</summary>
        [DispId(2)]
        string Name { get; }

        /// <summary>The groups the user belongs to.</summary>
        IADsMembers Groups();
    }

    /// <summary>ADSI group object (IADsGroup).</summary>
    [ComImport]
    [Guid("27636B00-410F-11CF-B1FF-02608C9E7553")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IADsGroup
    {
        /// <summary>The relative name of the group object.</summary>
        [DispId(2)]
        string Name { get; }

        /// <summary>The members of the group.</summary>
        IADsMembers Members();
    }

    /// <summary>ADSI collection of the members of a group, or the groups of a user (IADsMembers).</summary>
    [ComImport]
    [Guid("451A0030-72EC-11CF-B03B-00AA006E0975")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IADsMembers : IEnumerable
    {
        /// <summary>Enumerates the ADSI objects of the collection (DISPID_NEWENUM).</summary>
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }
}
