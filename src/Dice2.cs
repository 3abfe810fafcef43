public class Dice2
{
    // colour name that new dice take
    public static string color = "red";
}
