/*
 * Enumerations shared by models and views. PaymentTypeEnum's values are not in declaration order
 * (PNoy is 7, ViaSSS through ViaPhilhealth are 4 to 6), so match them by value.
 */
namespace BelveVel.Models
{
    public enum CustomScreenOrientation { All, Portrait }

    public enum JsPageActive { None, BackPage }

    public enum CameraOptions { Default, Front, Rear, Picture }

    public enum PaymentTypeEnum { BagoApp = 1, BagoPickup = 2, PNoy = 7, ViaSSS = 4, ViaPagibig = 5, ViaPhilhealth = 6 }

    public enum I_RemitPaymentLevel1Enum { LoansPrograms = 2, AppraisalFees = 5 }

    public enum I_RemitPaymentLevel2Enum { SSS = 1 }

    public enum BagoMode { Cash = 1, Cash_At_Home = 2 }
}
