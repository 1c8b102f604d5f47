<#parameter inputname="name">
<p>Hello <#name>, 6 * 7 = <#exp value=="6 * 7"></p>