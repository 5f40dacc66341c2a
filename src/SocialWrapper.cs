using UnityEngine;

/// <summary>
/// Signs the local user in to the platform's social service.
/// </summary>
public static class SocialWrapper
{
	public static void Authenticate()
	{
		Social.localUser.Authenticate(success =>
		{
			if (success)
			{
				GameData.instance.OnAuthenticateSocialPlatform();
			}
		});
	}
}
