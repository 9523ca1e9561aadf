public enum SortingLayersMovieClip
{
	Default,
	Moon
}
