/*
 * Runs the console program's entry point with standard output captured and checks that it prints
 * just 34.
 */
extern alias console;
using System.IO;
using Xunit;

public class ConsoleTests
{
    [Fact]
    public void MainPrintsTheNinthFibonacciNumber()
    {
        var output = new StringWriter();
        System.Console.SetOut(output);
        typeof(console::Fibonacci).Assembly.EntryPoint.Invoke(null, null);
        Assert.Equal("34", output.ToString().Trim());
    }
}
