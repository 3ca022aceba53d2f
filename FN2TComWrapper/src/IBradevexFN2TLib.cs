/*
 * Declares the late-bound script contract for the library object, with a fixed dispatch id for
 * each method.
 */
using System;
using System.Runtime.InteropServices;

namespace FN2TComWrapper {

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("4DF81EBA-751D-493b-8CE2-DCEA738CC403")]
    public interface IBradevexFN2TLib {

        /// <summary>
        /// Explicit DispIds keep each method's dispatch number the same whatever order the members
        /// are declared in.
        /// </summary>
        [DispId(1)]
        void LoadSettings(string filename);

        [DispId(2)]
        string GetTemplate(string filename);
        
        [DispId(3)]
        IBradevexFN2TResultSet GetResultSet(string template, string filename);

        [DispId(4)]
        string GetStrippedFilename(string filename);

        [DispId(5)]
        bool CheckTemplateMatch(string template, string filename);

        [DispId(6)]
        string GetTemplates(string filename);



    }
}
