/*
 * Joins the ids under productsIds.listProductId into one comma-separated string, or returns empty
 * when either key is absent from the object's text or the list is null.
 */
using System.Text;namespace evranex.com.magic.model{public partial class ServiceManager{private string HandleCase200ProductActivation(dynamic dynObj){string productIdsString=string.Empty;if(dynObj.ToString().Contains("productsIds")&&dynObj.ToString().Contains("listProductId")&&dynObj.productsIds.listProductId!=null){dynamic listProductId=dynObj.productsIds.listProductId;
// A single integer is used as is.
if(listProductId.Type.ToString()=="Integer"){
// Otherwise items are joined, so 5 and 7 give "5,7".
productIdsString=dynObj.productsIds.listProductId;}else{StringBuilder builder=new StringBuilder();foreach(dynamic item in dynObj.productsIds.listProductId){if(builder.ToString()==string.Empty)builder.Append(item);else{builder.Append(",");builder.Append(item);}}productIdsString=builder.ToString();}}return productIdsString;}}}
