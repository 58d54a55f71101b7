/*
 * Picks a flat service charge from AppData.CountryId: IDR returns AppData.ServiceCharge, VND
 * depends on payment type and currency, CountryId 4 returns 150, and any other country 200.
 */
namespace BelveVel.Models
{
    public static class ServiceChargeModel
    {
        public static int GetPrice(int payment_type, string currency, int price)
        {
            
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                return AppData.ServiceCharge;
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                
                // Payment types 1 and 2 both give 150 for currency "VND" and 300 for any other;
                // every other payment type gives 300 whatever the currency.
                if(payment_type == 1)//OTC
                {
                    if (currency == "VND")
                        return 150;
                    else
                        return 300;
                }
                else if (payment_type == 2)//ATM
                {
                    if (currency == "VND")
                        return 150;
                    else
                        return 300;
                }
                else
                    return 300;
            }
            else if (AppData.CountryId == 4)
            {
                return 150;
            }
            else
                return 200;

        }
    }
}
