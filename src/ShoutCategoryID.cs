// What a dragon shouts about (the shout texts are the localization terms "Shouts/<category>_<n>").
public enum ShoutCategoryID
{
    Hi
}
