/// <summary>
/// Prints Fibonacci number F(9) = 34 via naive recursion.
/// </summary>
public class Fibonacci
{
    private int F(int n)
    {
        // Negative n returns 1.
        return n != 0 ? n > 2 ? F(n - 1) + F(n - 2) : 1 : 0;
    }

    private static void Main()
    {
        System.Console.WriteLine(new Fibonacci().F(9));
    }
}
