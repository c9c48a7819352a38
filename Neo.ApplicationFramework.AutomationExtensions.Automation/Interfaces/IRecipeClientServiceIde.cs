/*
 * Extends the root-component lookup with adding a recipe and adding or removing recipe items by
 * recipe name, returning success as a bool.
 */
using Neo.ApplicationFramework.Interfaces;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Interfaces
{
    public interface IRecipeClientServiceIde : IClientServiceIde
    {
        IRecipe AddRecipe(string name);
        bool AddRecipeItem(string recipeName, string recipeItemName, string dataConnection);
        bool DeleteRecipeItem(string recipeName, string recipeItemName);
    }
}
