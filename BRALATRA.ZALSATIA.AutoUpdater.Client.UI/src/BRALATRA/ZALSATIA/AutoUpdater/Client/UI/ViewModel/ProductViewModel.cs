/*
 * Loads the locally known products, lets the user mark which ones to check for updates, and passes
 * that choice on. The constructor reads the product list once from VCMWrapperCommon and sizes the
 * list box from its count. ApplyOptions writes the edited list back through
 * VCMWrapperCommon.UpdateRegistry and narrows the shared ViewUpdateViewModel instance to the
 * products still checked.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.Properties;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper;


namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel
{
	public class ProductViewModel
	{
		private const double listBoxCheckUpdateHeight = 62;
		private const string CLASSNAME = "ProductViewModel";
		public List<ProductInfo> _proddetails= new List<ProductInfo>();
		private string _labelInfo = Resources.ApplyOptionsMsg;
		private double listBoxCheckUpdatesHeight = listBoxCheckUpdateHeight;

		public ProductViewModel()
		{
			try
			{
				_proddetails = VCMWrapperCommon.GetProductDetails();
				if (_proddetails.Count == 0)
				{
					_labelInfo = Resources.ApplyOptionsMsgNoProds;
				}
				else
				{
					_labelInfo = Resources.ApplyOptionsMsg;
				}
				ListBoxCheckUpdatesHeight = listBoxCheckUpdateHeight;
				int proddetailsCount = _proddetails.Count;
				if (proddetailsCount > 2)
				{
					// Grows the list box by 22.5 units for each product beyond two, e.g. five
					// products give 60 + 3 * 22.5 = 127.5; two or fewer keep the 62 default.
					ListBoxCheckUpdatesHeight = 60 + (proddetailsCount - 2) * 22.5;
				}
			}
			catch(Exception ex)
			{
				Logger.LogException(CLASSNAME,MethodBase.GetCurrentMethod().Name,ex);
			}
		}

		public double ListBoxCheckUpdatesHeight
		{
			get { return listBoxCheckUpdatesHeight; }
			set { listBoxCheckUpdatesHeight = value; }
		}

		public List<ProductInfo> Products
		{
			get
			{
				return _proddetails;
			}
			set
			{
				_proddetails = value;
			}
		}

		public string GetLabel
		{
			get
			{
				return _labelInfo;
			}
		}

		public void ApplyOptions()
		{
			try
			{
				// Collects the checked ids as a comma list such as "A,B", and the trailing comma
				// is removed below. If nothing is checked the string stays empty, which
				// UpdateProductList splits into one empty id.
				StringBuilder checkProdids = new StringBuilder();
				if (_proddetails != null && _proddetails.Count > 0)
				{
					foreach (var productInfo in _proddetails)
					{
						if (productInfo.CheckForUpdate == true)
						{
							checkProdids.Append(productInfo.ProdID);
							checkProdids.Append(',');
						}
					}
					if (checkProdids.Length > 0)
					{
						checkProdids.Remove(checkProdids.Length - 1, 1);
					}
					VCMWrapperCommon.UpdateRegistry(_proddetails);
					ViewUpdateViewModel.GetInstance.UpdateProductList(checkProdids.ToString());
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}
	}
}
