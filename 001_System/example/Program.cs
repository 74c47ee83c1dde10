/*
 * Renders a receipt with a ${...} template and a Razor template from App_Data/Templates, and asks
 * Ioc for the shipping rule that App.config registers.
 */
using System;
using System.Collections.Generic;

namespace Example
{
    public interface IShippingRule
    {
        decimal Cost(decimal total);
    }

    public class ShippingRule : IShippingRule
    {
        /// <summary>
        /// Orders of 50 or more ship free and anything below pays a flat 4.5, so the sample total
        /// of 42.8 gives 4.5.
        /// </summary>
        public decimal Cost(decimal total) { return total >= 50 ? 0 : 4.5m; }
    }

    public class Order
    {
        public string Customer { get; set; }

        public List<string> Items { get; set; }

        public decimal Total { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            var order = new Order { Customer = "Ann", Items = new List<string> { "tea", "cups", "spoons" }, Total = 42.8m };
            // Resolved through Ioc, so the class used is whichever one the configuration registers
            // for IShippingRule.
            var shipping = Ioc.New<IShippingRule>().Cost(order.Total);

            // The dictionary keys are the names the template's placeholders refer to.
            Console.WriteLine(TemplateHelper.Transform("Receipt.txt", new Dictionary<string, object>
            {
                { "customer", order.Customer },
                { "count", order.Items.Count },
                { "total", order.Total },
                { "shipping", shipping }
            }));
            // The Razor template gets the whole Order as its model instead of a dictionary.
            Console.WriteLine(RazorTemplateHelper.Transform("Items.cshtml", order));
            // Ioc.New is called again here, so the printed type name comes from a second instance.
            Console.WriteLine("Shipping rule from Ioc: {0}, {1:0.00} for {2:0.00}", Ioc.New<IShippingRule>().GetType().Name, shipping, order.Total);
        }
    }
}
