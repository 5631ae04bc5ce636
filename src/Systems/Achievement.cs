/// <summary>
/// Plain data holder; the meaning and order of OtherParameters are not fixed here.
/// </summary>
public class Achievement {

	public string AchievementName {
		get;
		set;
	}

	public string AchievementId {
		get;
		set;
	}
	/**
	 * Other parameters would be:
	 * Icon image source
	 * Description
	 * Is that one visible now?
	 * Is that one achieved?
	 * any more?
	 * */
	public string[] OtherParameters {
		get;
		set;
	}

	public Achievement() {
		
	}
	

}
