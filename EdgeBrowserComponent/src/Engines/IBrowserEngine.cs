/*
 * The contract both engines share, so the toolbar can bind to one type: state properties report
 * through PropertyChanged, commands act on the hosted control, and BrowserControl is the element
 * to place in the UI.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace EdgeBrowserComponent.Engines; 

public interface IBrowserEngine : IDisposable, INotifyPropertyChanged {
    FrameworkElement BrowserControl { get; }
    bool             CanGoBack      { get; }
    bool             CanGoForward   { get; }
    bool             CanRefresh     { get; }
    bool             CanStop        { get; }
    string           CurrentAddress { get; }
    BrowserType      EngineType     { get; }

    void GoBack();
    void GoForward();
    void NavigateTo(string address);
    void Print();
    void Refresh();
    void SetDocumentContent(string html);
    void Stop();
}
