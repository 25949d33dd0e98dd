/*
 * A theory that sets SHELL32_TASKBAR to each case's bar and checks Taskbar.Edge, Height, AutoHide
 * and Position against it.
 */
using System;
using CyveTra.Windows;
using Xunit;

namespace CyveTra.Tests
{
    public class TaskbarTests
    {
        // SHELL32_TASKBAR tells the shell stand-in "<uEdge> <left> <top> <right> <bottom> <state>".
        [Theory]
        [InlineData("3 0 1040 1920 1080 2", TaskBarEdge.Bottom, 40, false)]
        [InlineData("0 0 0 60 1080 1", TaskBarEdge.Left, 60, true)]
        [InlineData("1 0 0 1920 30 3", TaskBarEdge.Top, 30, true)]
        public void TaskbarReadsShellBar(string bar, TaskBarEdge edge, int height, bool autoHide)
        {
            Environment.SetEnvironmentVariable("SHELL32_TASKBAR", bar);
            Assert.Equal(edge, Taskbar.Edge);
            // Height is the bar's thickness across its edge: 1080 − 1040 = 40 for the bottom bar,
            // 60 for the left, 30 for the top.
            Assert.Equal(height, Taskbar.Height);
            Assert.Equal(autoHide, Taskbar.AutoHide);

            string[] n = bar.Split(' ');
            TaskBarPosition pos = Taskbar.Position;
            Assert.Equal(n[1] + " " + n[2] + " " + n[3] + " " + n[4], pos.Left + " " + pos.Top + " " + pos.Right + " " + pos.Bottom);
        }
    }
}
