using System;
using System.Collections;
using System.Threading;
using System.Windows.Threading;
using ASProxy;
using Bravenia.Logic.ProjectManagement;

/// <summary>
/// The user interface's part in short: the toolkit for a language, a project opened from the
/// first path and saved to the second.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.WriteLine("usage: Example <project to open> <project to save>");
            return 2;
        }

        using (Bravenia.Logic.BraveniaApp.BraveniaApp app = new Bravenia.Logic.BraveniaApp.BraveniaApp(LangType.English))
        {
            Console.WriteLine("toolkit created");
            app.Initialize();
            Console.WriteLine("initialized: " + app.IsInitialize());

            // The project is read on a thread of its own; the reader hands each change of the
            // model to the dispatcher of this thread, which runs until the read has ended.
            IProjectManager projectManager = app.GetProjectManagerInterface();
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            Console.WriteLine("dispatcher set: " + projectManager.SetDispatcher(dispatcher));
            PROJECT_ERROR openResult = PROJECT_ERROR.PROJECT_ERROR_UNKNOWN;
            ArrayList needConverted = new ArrayList();
            Thread reader = new Thread(() =>
            {
                openResult = projectManager.ReadCtdeProject(args[0], ref needConverted);
                dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            });
            reader.Start();
            Dispatcher.Run();
            Console.WriteLine("opened " + args[0] + ": " + openResult + ", files to look at: " + needConverted.Count);

            PROJECT_ERROR saveResult = projectManager.SaveProject(args[1]);
            Console.WriteLine("saved " + args[1] + ": " + saveResult);
        }
        Console.WriteLine("toolkit disposed");
        return 0;
    }
}
