/*
 * BuglyReportManager's static queue of thread exceptions and its sending pace are checked
 * directly. The constructor empties the list and calls Init; Dispose clears the list and calls
 * Manager.UnInit. Sent counts the ReportException calls recorded by BuglyAgent.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// BuglyReportManager queues thread exceptions (one per type in 30 s, at most 6) and its helper sends one every 5 frames
public class BuglyQueueTests : IDisposable
{
    public BuglyQueueTests()
    {
        PlayerLoop.Reset();
        BuglyReportManager.m_exception_list = null;
        BuglyReportManager.Init();
    }

    public void Dispose()
    {
        BuglyReportManager.m_exception_list.Clear();
        Manager.UnInit();
        PlayerLoop.Reset();
    }

    static int Sent()
    {
        // Only ReportException calls count; BuglyAgent also records other calls.
        return BuglyAgent.s_calls.Count(c => c.StartsWith("ReportException("));
    }

    [Fact]
    public void AnExceptionTypeIsQueuedOnceIn30Seconds()
    {
        BuglyReportManager.AddException(new InvalidOperationException("a"));
        BuglyReportManager.AddException(new InvalidOperationException("b"));
        BuglyReportManager.AddException(new IndexOutOfRangeException("c"));
        BuglyReportManager.AddException(new System.IO.IOException("WebConnectionStream closed"));
        // "b" repeats a queued type within the window and is dropped; the IOException with this
        // message is not queued.
        Assert.Equal(new[] { "a", "c" }, BuglyReportManager.m_exception_list.Select(e => e.Message));

        string type = typeof(InvalidOperationException).Name;
        // The hash keeps one timestamp per type name; moving it 31 s back puts the last add
        // outside the 30 s window, so "d" is queued.
        BuglyReportManager.m_exception_type_hash[type] = (long)BuglyReportManager.m_exception_type_hash[type] - 31;
        BuglyReportManager.AddException(new InvalidOperationException("d"));
        Assert.Equal(3, BuglyReportManager.m_exception_list.Count);
    }

    [Fact]
    public void AtMostSixWaitAndOneIsSentEveryFifthFrame()
    {
        // Seven distinct types; the seventh finds the queue full at six.
        Type[] types = { typeof(ArgumentException), typeof(FormatException), typeof(TimeoutException), typeof(NotSupportedException),
            typeof(System.Collections.Generic.KeyNotFoundException), typeof(OverflowException), typeof(DivideByZeroException) };
        foreach (Type t in types)
        {
            BuglyReportManager.AddException((Exception)Activator.CreateInstance(t));
        }
        Assert.Equal(6, BuglyReportManager.m_exception_list.Count);

        int sent = Sent();
        // Four frames send nothing; the fifth sends the oldest entry.
        PlayerLoop.Frames(4);
        Assert.Equal(sent, Sent());
        PlayerLoop.Frame();
        Assert.Equal(sent + 1, Sent());
        Assert.Equal("ReportException(ArgumentException,catch a exception in new thread)", BuglyAgent.s_calls.Last());
        // 25 frames more send five more, one every 5 frames, which empties the queue.
        PlayerLoop.Frames(25);
        Assert.Equal(sent + 6, Sent());
        Assert.Empty(BuglyReportManager.m_exception_list);
    }
}
