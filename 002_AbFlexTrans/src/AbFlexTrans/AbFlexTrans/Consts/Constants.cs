/*
 * Settings keys under which the chosen culture and subculture are saved.
 */
namespace AbFlexTrans.Consts {
    class Constants {
        public const string SETTINGS_ABFLEXTRANS_CULTUREKEY = "abcore.abflextrans.culture";
        public const string SETTINGS_ABFLEXTRANS_SUBCULTUREKEY = "abcore.abflextrans.subculture";
    }
}
