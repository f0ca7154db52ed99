// Store and sign-in partners a build is made for; PaymentSystemFactory makes each one's payment
// service. The default build's is Soomla: the store without a store sign-in (the device signs in to
// the lobby).
public enum PartnerKind
{
    Soomla,
    SoomlaChinese,
    Nopay,
    Samsung,
    WildTangent,
    NetDragon,
    UC,
    Wandoujia,
    WeChat,
    Bririrel,
    OkAndroid,
    Facebook,
}
