public class Enums
{
}
