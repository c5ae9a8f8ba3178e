/// <summary>
/// Plain holder for the logged-in user's profile, filled field by field by the platform's GetMyInfo
/// callback and shared through SocialPlatform.Me.
/// </summary>
public class SocialMe {
    public string Id {
        get;
        set;
    }

    public string Name {
        get;
        set;
    }

    public string Email {
        get;
        set;
    }

    public string Gender {
        get;
        set;
    }

    public string Locale {
        get;
        set;
    }
}
