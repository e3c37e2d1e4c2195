// Stand-in for the DeltaDNA SDK's Product: real currency (in ISO 4217 minor units) and virtual currencies, in the SDK's dictionary form.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class Product
    {
        private const string ZeroDecimals = "BIF CLP DJF GNF ISK JPY KMF KRW PYG RWF UGX UYI VND VUV XAF XOF XPF";
        private const string ThreeDecimals = "BHD IQD JOD KWD LYD OMR TND";
        private const string FourDecimals = "CLF UYW";
        private const string TwoDecimals = "AED AFN ALL AMD ANG AOA ARS AUD AWG AZN BAM BBD BDT BGN BMD BND BOB BOV BRL BSD BTN BWP BYN BZD "
            + "CAD CDF CHE CHF CHW CNY COP COU CRC CUC CUP CVE CZK DKK DOP DZD EGP ERN ETB EUR FJD FKP GBP GEL GHS GIP GMD GTQ GYD "
            + "HKD HNL HTG HUF IDR ILS INR IRR JMD KES KGS KHR KPW KYD KZT LAK LBP LKR LRD LSL MAD MDL MGA MKD MMK MNT MOP MRU MUR "
            + "MVR MWK MXN MXV MYR MZN NAD NGN NIO NOK NPR NZD PAB PEN PGK PHP PKR PLN QAR RON RSD RUB SAR SBD SCR SDG SEK SGD SHP "
            + "SLE SLL SOS SRD SSP STN SVC SYP SZL THB TJS TMT TOP TRY TTD TWD TZS UAH USD USN UYU UZS VED VES WST XCD YER ZAR ZMW ZWL";

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Product()
        {
        }

        /// <summary>Rebuilds a product from its dictionary form (AsDictionary).</summary>
        public Product(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values ?? new Dictionary<string, object>())
            {
                _values[pair.Key] = pair.Value is List<object> list ? new List<object>(list) : pair.Value;
            }
        }

        public Product SetRealCurrency(string type, int amount)
        {
            _values["realCurrency"] = new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } };
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            object current;
            List<object> currencies = _values.TryGetValue("virtualCurrencies", out current) ? (List<object>)current : new List<object>();
            currencies.Add(new Dictionary<string, object>
            {
                { "virtualCurrency", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } } }
            });
            _values["virtualCurrencies"] = currencies;
            return this;
        }

        public Dictionary<string, object> AsDictionary()
        {
            return new Dictionary<string, object>(_values);
        }

        /// <summary>A price in the currency's minor units (4.99 USD is 499, 500 JPY is 500); 0 with a warning for a code that is not ISO 4217.</summary>
        public static int ConvertCurrency(string code, decimal value)
        {
            int decimals = Decimals(code);
            if (decimals < 0)
            {
                Debug.LogWarning("[DDSDK] Failed to convert currency: " + code + " is not an ISO 4217 currency code.");
                return 0;
            }
            for (int i = 0; i < decimals; i++)
            {
                value *= 10m;
            }
            return decimal.ToInt32(decimal.Round(value, System.MidpointRounding.AwayFromZero));
        }

        private static int Decimals(string code)
        {
            if (string.IsNullOrEmpty(code) || code.Length != 3)
            {
                return -1;
            }
            string[] tables = { ZeroDecimals, null, TwoDecimals, ThreeDecimals, FourDecimals };
            for (int decimals = 0; decimals < tables.Length; decimals++)
            {
                if (tables[decimals] != null && tables[decimals].Split(' ').Contains(code))
                {
                    return decimals;
                }
            }
            return -1;
        }
    }
}
