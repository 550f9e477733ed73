// One account's part of a group (MAM) order, as the group-order confirmations and checks name it.
global using MamAccount = OrderTypes.GroupOperation;
