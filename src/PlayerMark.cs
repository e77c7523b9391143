/*
 * Keeps a player's icon in step with that player each frame, tinting it by alive, ally or opponent
 * status and picking the sprite from the current vehicle's class. Setup must run before Update,
 * which reads the stored player every frame.
 */
using UnityEngine;

public class PlayerMark : MonoBehaviour {
    public UISprite icon;

    static readonly Color32 DeadColor = new Color32(0x96, 0x96, 0x96, 0xff);
    static readonly Color32 OpponentColor = new Color32(0xf2, 0x4e, 0x0d, 0xff);
    static readonly Color32 AllyColor = new Color32(0x23, 0xd3, 0x46, 0xff);

    Player mPlayer;
    bool mIsOpponent;
    bool mAlive;
    short mVehicleKind;

    // Interface.

    public Player player { get { return mPlayer; } }
    
    // Implementation.

	// Update is called once per frame.
	void Update () {
        // The cached flag starts false, so a living player is tinted on the first frame and a dead
        // one is left as is.
        if (mPlayer.alive != mAlive) {
            mAlive = mPlayer.alive;
            Color32 c = DeadColor;
            if (mAlive) {
                c = !mIsOpponent ? AllyColor : OpponentColor;
            }
            icon.color = c;
            if (!mAlive && Matchup.meta == GameMeta.Standard) {
                icon.spriteName = "death_mark";
                icon.MakePixelPerfect();
                icon.color = Color.white;
            }
        }
        var loadout = mPlayer.currentLoadout;
        short vehicleKind = loadout.mVehicleKind;
        // This runs after the alive check, so a vehicle change replaces a death_mark sprite set in
        // the same frame.
        if (vehicleKind != mVehicleKind) {
            mVehicleKind = vehicleKind;
            TankTable.Data vehicle = TankTable.Get(mVehicleKind);
            icon.spriteName = "class_" + (int)vehicle.mClass;
            icon.MakePixelPerfect();
        }
	}

    public void Setup(Player p, bool isOpponent) {
        mPlayer = p;
        mIsOpponent = isOpponent;
    }
}
