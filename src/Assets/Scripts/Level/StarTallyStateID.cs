public enum StarTallyStateID
{
    Star1,
    Star2,
    Star3,
}
