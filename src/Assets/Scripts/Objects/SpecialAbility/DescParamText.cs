namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// The five texts filled into an ability's description, in order; an unused one is empty. A
    /// value may carry its change at the next level as a coloured "+N" or "-N".
    /// </summary>
    public class DescParamText
    {
        public readonly string Param1;
        public readonly string Param2;
        public readonly string Param3;
        public readonly string Param4;
        public readonly string Param5;

        public DescParamText(string param1, string param2, string param3, string param4, string param5)
        {
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            Param4 = param4;
            Param5 = param5;
        }
    }
}
