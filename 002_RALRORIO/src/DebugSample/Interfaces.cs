/*
 * Declares a debug console contract: a host both echoes and executes commands, registers named
 * commands with a description and a DebugCommandExecute callback that receives the host, the
 * command and its argument list, echoes plain, warning and error text, and accepts echo listeners
 * and pushed or popped executioners.
 */
using System;
using System.Collections.Generic;
using DebugSample;

namespace DebugSample
{
    public interface IDebugCommandExecutioner
    {
        void ExecuteCommand(String command);
    }

    public delegate void DebugCommandExecute(IDebugCommandHost host, String command, IList<String> arguments);

    public interface IDebugEchoListner
    {
        void Echo(DebugCommandMessage messageType, String text);
    }

    public interface IDebugCommandHost : IDebugEchoListner, IDebugCommandExecutioner
    {
        void RegisterCommand(String command, String description, DebugCommandExecute callback);

        void UnregisterCommand(String command);

        void Echo(String text);

        void EchoWarning(String text);

        void EchoError(String text);

        void RegisterEchoListner(IDebugEchoListner listner);

        void UnregisterEchoListner(IDebugEchoListner listner);

        void PushExecutioner(IDebugCommandExecutioner executioner);

        void PopExecutioner();
    }
}
