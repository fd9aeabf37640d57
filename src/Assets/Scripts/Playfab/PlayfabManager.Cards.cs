namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private readonly PlayerProfile _player = new PlayerProfile();

        /// <summary>
        /// The signed-in player's progress (XP, level).
        /// </summary>
        public PlayerProfile Player
        {
            get { return _player; }
        }
    }
}
