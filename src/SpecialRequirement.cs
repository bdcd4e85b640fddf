/// <summary>
/// Special requirements; None is 0, the default, followed by eight others.
/// </summary>
public enum SpecialRequirement
{
	None,
	RealMoney,
	VideoAd,
	SignInFacebook,
	LikeOnFacebook,
	DownloadMoboGenie,
	LikeNorsaNoFacebook,
	LikeRaldaZo,
	FollowOnTwitter
}
