namespace QualeVex.Core.Service
{
    using System;

    /// <summary>
    /// Where an add-in keeps its log4net configuration, below the user's application data folder.
    /// </summary>
    public interface ILog4NetConfigLocator
    {
        string AppDataPath { get; }

        Uri AppDataUri { get; }

        string Log4NetConfigPath { get; }
    }
}
