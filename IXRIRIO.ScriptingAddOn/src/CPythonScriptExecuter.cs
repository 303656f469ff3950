/*
 * Runs one Python script file with IronPython, exposing the remote control as tv4 and the database
 * as db. Each call builds a fresh engine and scope. Any read, compile or runtime error is shown in
 * the exception dialog rather than thrown to the caller.
 */
using Microsoft.Scripting.Hosting;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using IronPython.Hosting;

namespace IXRIRIO.ScriptingAddOn
{
    class CPythonScriptExecuter
    {
        public static void doWork(IBaseDatabase a_db, IApplicationRemoteControl a_applicationRemoteControl, string a_strFilename)
        {
            try
            {
                ScriptEngine engine = Python.CreateEngine();
                ScriptScope scope = engine.CreateScope();
                scope.SetVariable("tv4", a_applicationRemoteControl);
                scope.SetVariable("db", a_db);

                ScriptSource source = engine.CreateScriptSourceFromFile(a_strFilename);
                source.Compile().Execute(scope);
            }
            catch (Exception a_ex)
            {
                CHandledExceptionDlg.show(a_ex);
            }
        }
    }
}
