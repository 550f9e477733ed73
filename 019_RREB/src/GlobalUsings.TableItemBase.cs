// the base of the table rows is Accounts.TableItemBase; the rows of the older rendering name it ItemBase.
global using ItemBase = Accounts.TableItemBase;
